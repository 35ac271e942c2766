/*
 * Declares the contract through which screens call application-wide commands: opening document
 * lists, creating and editing documents, showing dialogs and starting synchronization. Many
 * commands come as overloads with the (object, EventArgs) signature, so they can be attached
 * directly as event handlers. Other overloads take no arguments, a customer id or a DTO, for calls
 * from code.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Common.Classes;
using Common.Controllers;
using Common.DB;

namespace Common.Interfaces
{
  #region Интерфейсы обработки мобильных команд
	public interface IGlobalCommandsHandler
	{
		void ShowStorCheck(object sender, EventArgs e); 		
		void CreateNewStorCheck(object sender, EventArgs e);
		void CreateNewStorCheck();
		/// <summary>
		/// Overload for code that already knows the customer, unlike the event-handler form.
		/// </summary>
		void CreateNewStorCheck(int customerId);
		void ShowEditStorCheckForm(DocDto dto);
		void ShowGoodsBack(object sender, EventArgs e);
		void CreateNewGoodsBack(object sender, EventArgs e);
		void CreateNewGoodsBack();
		void CreateNewGoodsBack(int customerId);
		void ShowEditGoodsBackForm(DocDto dto);
		/// <summary>
		/// The caller hands over its own PodborController together with the product row.
		/// </summary>
		void ShowDopInfoForm(ProdRestDto dto, bool showCountAndDate, PodborController podborController);
		void CreateNewRequestByStorCheckAndLastRequest(DocDto storCheckDto);

		Form SplashForm { get; }
		void CloseApplication(object sender, EventArgs e);		
		Form GetMainForm();
		void ShowPrevWindow(object sender, EventArgs e);
		void ShowRoute(object sender, EventArgs e);
		void ShowSettings(object sender, EventArgs e);
		void ShowSettings();
		void ShowRequest(object sender, EventArgs e);
		void ShowSale(object sender, EventArgs e);
		void ShowPayments(object sender, EventArgs e);
		void ShowCoupure(object sender, EventArgs e);
		void ShowRest(object sender, EventArgs e);
		void ShowDebet(object sender, EventArgs e);
		void ShowDebet(string customerName);
		void ShowByDebetDoc(int debetId);
		void CreateNewRequest(object sender, EventArgs e);
		void CreateNewRequest();
		void CreateNewRequest(int customerId);
		void CreateNewDocByCurr(DocDto dto);
		/// <summary>
		/// The customer id is nullable, and one method serves every document kind through docType.
		/// </summary>
		void CreateNewDocByLast(int? custId, DocType docType);
		void CreateNewSale(object sender, EventArgs e);
		void CreateNewSale();
		void CreateNewSale(int customerId);
		void CreateNewSale(DocDto dto);
		void ShowEditRequestForm(DocDto dto);

		void ShowEditSaleForm(DocDto dto);
		void CreateNewPayment(object sender, EventArgs e);
		void CreateNewPayment();
		void CreateNewPayment(DebetDto dto);
		void CreateNewPayment(DocDto dto);
		void ShowEditPaymentForm(PaymentDto dto);
		void CreateNewCoupure(object sender, EventArgs e);
		void CreateNewCoupure();
		void ShowEditCoupureForm(CoupureDto dto);
		/// <summary>
		/// Returns the chosen group to the caller, so the dialog is used synchronously.
		/// </summary>
		ProductGroupDto ShowSearchProdGroup();
		
		void ShowCustomerInfo(int customerId);
		void ShowCustomerInfo(CustomerDto customer);
		
		void ShowSaleHistory(string prodName, int prodId, string custName, int custId);
		/// <summary>
		/// Returns the chosen customer to the caller, like ShowSearchProdGroup.
		/// </summary>
		CustomerDto ShowSearchCustomer();
		
		void ShowGridProps(DataGrid grid);
		/// <summary>
		/// Receives the current column data and returns a list of column settings.
		/// </summary>
		List<GridColumnData> ShowGridSettings(DataGrid grid, GridColumnData[] columns);//grid props
		void ShowSyncProgress(object sender, EventArgs e);
		void ShowMainMenu();
		/// <summary>
		/// Each string key is paired with the EventHandler to run for that command.
		/// </summary>
		void ShowContextMenu(Dictionary<string, EventHandler> commands);
		ViewFilterInfo ShowFilter(BindingSource dates, string prevCustomer, FilterCriteria filterCriteria);
		void ShowGpsForm(CustomerDto customer);
    void ShowSaleHistoryByCustomer(string custName, int custId);
    void StartSynchronization();
	}
  #endregion
}
