/*
 * Drives editing of one payment document: opening an existing payment, starting a new one from an
 * order document or a debt, then validating and saving it through the session's database helper.
 * Open or one of the OpenByBase overloads must run first, because they set DocHeader, which every
 * later step reads. When the base is an order, the amount already paid on it is stored in
 * _payedAmount, and validation adds it to the entered sum to cap the payment at the order total. A
 * clone of an opened payment is kept so CancelChanges can restore fields and debt validation can
 * add the payment's own amount back. The customer comes from the database after opening or from
 * the search dialog; choosing one through the search dialog raises OnCustomerLoaded.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Common.Classes;
using Common.DB;

namespace Common.Controllers
{
    public class PaymentEditController : BaseController
    {

        private CustomerDto _customer;
        /// <summary>
        /// Snapshot taken in Open; stays null for new payments, which makes CancelChanges do
        /// nothing for them.
        /// </summary>
        private PaymentDto _originalDoc;
        /// <summary>
        /// Sum already paid against the base order, fetched in Open and OpenByBase(DocDto);
        /// ValidateData adds it to the entered sum.
        /// </summary>
        private decimal _payedAmount;

        public PaymentDto DocHeader { get; private set; }

        /// <summary>
        /// Starts with an empty handler so the event can be raised without a null check even when
        /// nobody subscribed.
        /// </summary>
        public event EventHandler<CustomerDataEventArgs> OnCustomerLoaded
            = (a, b) => { };

        public PaymentEditController(AppSession appSession)
            : base(appSession)
        {
        }

        /// <summary>
        /// Clears every piece of per-document state so the controller can be reused for another
        /// payment.
        /// </summary>
        protected override void InternalResetData()
        {
            base.InternalResetData();

            DocHeader = null;
            
            _originalDoc = null;

            _customer = null;
            _payedAmount = 0;
        }

        public void Open(PaymentDto doc)
        {
            _originalDoc = null;

            using (new WaitCursor())
            {
                if (doc != null)
                {
                    DocHeader = doc;
                    
                    // A debt base is checked first; OrderId is only looked at when DebetId is
                    // null.
                    if (doc.DebetId != null)
                    {
                        DocHeader.BaseDebet = _appSession.DbHelper.GetDebet((int)doc.DebetId);
                    }
                    else
                        if (doc.OrderId != null)
                        {
                            DocHeader.BaseDoc = _appSession.DbHelper.GetDoc((Guid)doc.OrderId);
                            // The payment's own Id is passed here, while OpenByBase passes
                            // Guid.Empty for a payment that does not exist yet.
                            _payedAmount = _appSession.DbHelper.GetPayedAmount(doc.OrderId, doc.Id, DbConstants.GetDocPayedAmount);
                        }


                    // Cloned after the base data is attached, so the snapshot matches the document
                    // as loaded.
                    _originalDoc = doc.Clone() as PaymentDto;
                }
                else
                {
                    DocHeader = _appSession.DbHelper.NewPayment();
                }

                LoadCustomer();
            }
        }

        public bool OpenByBase(DocDto baseDoc)
        {
            _originalDoc = null;
            DocHeader = _appSession.DbHelper.NewPayment();
            DocHeader.OrderId = baseDoc.Id;
            DocHeader.CustomerId = baseDoc.CustomerId;
            DocHeader.BaseDoc = baseDoc;

            string err = string.Empty;

            decimal docTotal = baseDoc.Total ?? 0;

            // Example: total 1000 with 400 paid proposes 600; with 1000 paid the sum becomes 0 and
            // "already paid" is reported. A null or zero total reports that the document has no
            // goods.
            if (docTotal != 0)
            {
                _payedAmount = _appSession.DbHelper.GetPayedAmount(baseDoc.Id, Guid.Empty, DbConstants.GetDocPayedAmount);
                
                DocHeader.Summa = docTotal - _payedAmount;

                if (DocHeader.Summa <= 0)
                {
                    err = "Документ уже оплачен.";
                }
            }
            else
                err = "В документе нет товаров.";

            // Only a successful open loads the customer; on failure a message is shown and false
            // is returned, while DocHeader still holds the new payment.
            if (string.IsNullOrEmpty(err))
            {
                LoadCustomer();
                return true;
            }

            MessageBox.Show(err, "NorviTor");
            return false;
        }

        public bool OpenByBase(DebetDto baseDoc)
        {
            _originalDoc = null;
            DocHeader = _appSession.DbHelper.NewPayment();
            DocHeader.FirmaId = baseDoc.FirmaId;
            DocHeader.DebetId = baseDoc.Id;
            DocHeader.CustomerId = baseDoc.CustomerId;
            DocHeader.CurrencyId = baseDoc.CurrencyId;
            DocHeader.BaseDebet = baseDoc;

            // The outstanding debt becomes the proposed sum; zero or less means nothing is left to
            // pay.
            DocHeader.Summa = baseDoc.DebetAmount;

            if (DocHeader.Summa > 0)
            {
                LoadCustomer();
                return true;
            }
            MessageBox.Show("Документ уже оплачен.", "NorviTor");
            return false;
        }

        public void CancelChanges()
        {
            // Only the listed fields are copied back from the snapshot taken in Open.
            if (_originalDoc != null)
            {
                DocHeader.FirmaId = _originalDoc.FirmaId;
                DocHeader.Course = _originalDoc.Course;
                DocHeader.CurrencyId = _originalDoc.CurrencyId;
                DocHeader.CurrencyName = _originalDoc.CurrencyName;
                DocHeader.CustomerId = _originalDoc.CustomerId;
                DocHeader.CustomerName = _originalDoc.CustomerName;
                DocHeader.DebetId = _originalDoc.DebetId;
                DocHeader.DocDate = _originalDoc.DocDate;
                DocHeader.Number = _originalDoc.Number;
                DocHeader.Summa = _originalDoc.Summa;
            }
        }

        public bool ChangesSaved()
        {
            // Saving is attempted only with an open document that passes validation; the helper's
            // result is returned as is.
            if (DocHeader == null) return false;

            bool res = false;

            if (ValidateData())
            {
                res = _appSession.DbHelper.SetPayment(DocHeader);
            }

            return res;
        }

        private bool ValidateData()
        {
            string err = string.Empty;
            decimal total;

            // Checks run in order and only the first failure is reported: customer, currency,
            // rate, non-zero sum, then the limit of the base.
            if (DocHeader.CustomerId == null || DocHeader.CustomerId == 0)
            {
                err = "Выберите клиента.";
            }
            else
                if (DocHeader.CurrencyId == null)
                {
                    err = "Укажите валюту.";
                }
                else
                    if (DocHeader.Course == null || DocHeader.Course <= 0)
                    {
                        err = "Укажите курс валюты.";
                    }
                    else
                        if (DocHeader.Summa == 0)
                        {
                            err = "Укажите сумму.";
                        }
                        else
                        {
                            // Example with an order: total 1000, 400 paid, 700 entered gives 1100,
                            // which exceeds 1000, so the message shows 600, the most that may be
                            // entered.
                            total = DocHeader.Summa + _payedAmount;

                            if (DocHeader.BaseDoc != null)
                            {
                                if (total > DocHeader.BaseDoc.Total)
                                {
                                    total = (DocHeader.BaseDoc.Total ?? 0) - _payedAmount;
                                    err = string.Format("Введенная сумма больше необходимой ({0:0.00})", total);
                                }
                            }
                            else
                                if (DocHeader.BaseDebet != null)
                                {
                                    // Compared with what is left of the debt; an edited payment is
                                    // already counted in it, so its original amount is added back.
                                    decimal left = DocHeader.BaseDebet.DebetAmount + (_originalDoc != null ? _originalDoc.Summa * (_originalDoc.Course ?? 1) : 0);
                                    // Example: debt 500, edited payment originally 100 at rate 2,
                                    // so the limit is 700; 750 entered is refused and 700 is
                                    // shown.
                                    if (total > left)
                                    {
                                        total = left;
                                        err = string.Format("Введенная сумма больше необходимой ({0:0.00})", total);
                                    }
                                }
                        }

            if (!string.IsNullOrEmpty(err))
            {
                MessageBox.Show(err, "NorviTor");
                return false;
            }

            return true;
        }

        private void LoadCustomer()
        {
            // A missing or zero customer id means no customer is chosen, so nothing is fetched.
            if (DocHeader != null && DocHeader.CustomerId != null && DocHeader.CustomerId != 0)
            {
                _customer = _appSession.DbHelper.GetCustomer(DocHeader.CustomerId.Value);
                LoadCustomer(_customer);
            }
        }

        /// <summary>
        /// Copies the id and name into the header; a null customer leaves the header unchanged.
        /// </summary>
        private void LoadCustomer(CustomerDto customer)
        {
            if (customer != null)
            {
                DocHeader.CustomerId = customer.Id;
                DocHeader.CustomerName = customer.Name;
            }
        }


        public void SearchCustomer_Click(object sender, EventArgs e)
        {
            // Every handler returns early while EventsEnabled is false.
            if (!EventsEnabled) return;

            CustomerDto cust = _appSession.GlobalCommands.ShowSearchCustomer();

            if (cust != null)
            {
                _customer = cust;
                LoadCustomer(_customer);

                // Raised after the header holds the new customer, so subscribers see updated
                // fields.
                OnCustomerLoaded(this, new CustomerDataEventArgs() { Customer = _customer });
            }
        }

        public void ShowCustomerInfo_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;
            ShowCustomerInfo();
        }

        public void ShowFirmaInfo_Click(object sender, EventArgs e)
        {
            if (!EventsEnabled) return;
            // Firms are customers of type Firma in the same cache.
            if (DocHeader != null && DocHeader.FirmaId.HasValue)
            {
                // Only the firm id is passed here, while the customer handler passes the loaded
                // object.
                _appSession.GlobalCommands.ShowCustomerInfo(DocHeader.FirmaId.Value);
            }
        }

        private void ShowCustomerInfo()
        {
            // Works only after a customer was loaded on open or picked in the search dialog.
            if (_customer != null)
            {
                _appSession.GlobalCommands.ShowCustomerInfo(_customer);
            }
        }


    }
}
