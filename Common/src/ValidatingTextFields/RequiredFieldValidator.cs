using System;
using System.Windows.Forms;

/*
 * Проверяет текст в контроле на пустоту.
 */
namespace ValidatingTextFields 
{
    public class RequiredFieldValidator : IValidator
    {
        #region Fieds

        String errorMessage;

        #endregion

        #region Ctor
        /// <summary>
        /// The message is built once here; assigning ErrorMessage later replaces it.
        /// </summary>
        public RequiredFieldValidator(String fieldDescription) {
            ErrorMessage = String.Format("Поле {0} не должно быть пустым", fieldDescription);
        }
        
        #endregion Ctor

        #region Properties
        public String ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Проверка поля на пустоту
        /// </summary>
        /// <param name="control">Контрол для проверки</param>
        /// <returns>Результат проверки (true|false)</returns>
        public Boolean Validate(Control control)
        {
            // Only the space character is trimmed, so a field holding just tabs or line breaks
            // passes. Empty or all-space text fails.
            return !control.Text.Trim(new char[] { ' ' }).Equals(String.Empty) ? true : false;
        }

        #endregion
    }
}
