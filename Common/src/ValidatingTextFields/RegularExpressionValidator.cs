using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

/*
 * Валидаторы для контрола : TextBox
 * 
 * В классе используются регулярные выражения
 */
namespace ValidatingTextFields
{
    /// <summary>
    /// RegularExpressionValidator - Создаем обработчики регулярных выражений.
    /// </summary>
    public class RegularExpressionValidator : IValidator
    {
        #region Fields
        
        private Regex regex;
        private String errorMessage;

        #endregion
        #region Properties

        /// <summary>
        /// Регулярное выражение
        /// </summary>
        private Regex Regex
        {
            get { return regex; }
            set { regex = value; }
        }
        
        /// <summary>
        /// Сообщение об ошибке
        /// </summary>
        public String ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }
        
        #endregion
        
        #region Ctor

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="regex">Регулярное выражение</param>
        /// <param name="errorMessage">Текст ошибки</param>
        public RegularExpressionValidator(Regex regex, String errorMessage)
        {
            // An empty field passes only if the pattern can match an empty string.
            Regex = regex;
            ErrorMessage = errorMessage;
        }
        
        #endregion
        /// <summary>
        /// Валидация при помощи регулярных выражений
        /// </summary>
        /// <param name="control">Котрол для проверки</param>
        /// <returns>Результат проверки (true|false)</returns>
        public Boolean Validate(Control control)
        {
            // IsMatch succeeds if the pattern matches any part of the text, so \d accepts "a1".
            // Anchor with ^ and $ to test the whole field.
            return Regex.IsMatch(control.Text);
        }
    }
}
