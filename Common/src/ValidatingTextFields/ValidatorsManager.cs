using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValidatingTextFields;
using Microsoft.WindowsCE.Forms;

namespace ValidatingTextFields
{
    public class ValidatorsManager
    {
        /// <summary>
        /// A list of pairs, not a dictionary, so one control can be registered more than once;
        /// lookups use the first pair found.
        /// </summary>
        private List<KeyValuePair<Control, List<IValidator>>> RegisteredControls { get; set; }

        public ValidatorsManager()
        {
            RegisteredControls = new List<KeyValuePair<Control, List<IValidator>>>();
        }

        public void Register(KeyValuePair<Control, List<IValidator>> controlForValidating)
        {
            RegisteredControls.Add(controlForValidating);
            
            // One handler per control, however often it is registered; UnRegister removes it.
            controlForValidating.Key.Validating -= Control_Validating;
            controlForValidating.Key.Validating +=     new System.ComponentModel.CancelEventHandler(Control_Validating);
        }

        private void Control_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Control ctl = sender as Control;
            if (ctl == null)
            {
                return;
            }

            // Controls are matched by reference, so two controls with the same name keep their
            // own registrations.
            var result = RegisteredControls.Find(cfv => cfv.Key == ctl);

            // Find returns the default pair (null, null) when nothing matches.
            if(result.Equals(new KeyValuePair<Control, List<IValidator>>(null, null)))
            {
                //Не нашли в Регистрированных контролах контрол
                return;
            }

            Notification notification = null;
            // Errors are numbered 1, 2, 3… in one notification, which is shown for 5 seconds.
            int counter = 1; //Текущий id сообщения всегда начинается с 1 если их несколько ()
            foreach (var validator in result.Value)
            {
                if (!validator.Validate(ctl))
                {
                    //=> Проверка не прошла
                    if (notification == null)
                    {
                        //Создаём новое уведомление
                        notification = new Notification
                        {
                            Caption = "Validation error",
                            Critical = true,
                            InitialDuration = 5,
                            Text = string.Format("{0}) {1}<br>", counter, validator.ErrorMessage)
                        };
                    }
                    else
                    {
                        //Добавляем к текущему уведомлению новое сообщение
                        counter++;
                        notification.Text += string.Format("{0}) {1}<br>", counter, validator.ErrorMessage);
                    }
                }
            }
            if (notification != null)
            {
                // The failed checks do not set e.Cancel, so focus is not held on the control.
                notification.Visible = true;
            }
        }

        public void UnRegister(Control ctl)
        {
            // Removes only the first pair of this control, and its Validating handler.
            ctl.Validating -= Control_Validating;
            var result = RegisteredControls.Find(cfv => cfv.Key == ctl);
            if (!result.Equals(new KeyValuePair<Control, List<IValidator>>(null, null)))
            {
                RegisteredControls.Remove(result);
            }
        }
    }
}
