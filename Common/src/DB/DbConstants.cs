/*
 * Collects SQL text, result column names and parameter names as string constants, so queries and
 * the code that reads their results share one spelling. Queries take values through the named
 * parameters in the Params region, and result rows are read by the FN_ names. Documents, debts,
 * coupures and payments each follow a similar set: a list query, a distinct-dates query, detail
 * and by-id queries for editing, deletes and per-header totals.
 */
using System.Linq;

namespace Common.DB
{
	/// <summary>
	/// Константы для данных SQl-запросов.
	/// </summary>
	public sealed class DbConstants
	{
		#region Documents Constants
		//
		// Doc numbers para
		//
		public const string DocTypeRequest = "REQUEST_NUM";
		public const string DocTypeSale = "SALE_NUM";
		public const string DocTypeStorCheck = "STORCHECK_NUM";
		public const string DocTypeGoodsBack = "GOODBACK_NUM";
		public const string DocTypePayment = "PAYMENT_NUM";

		//
		// Common querys
		//
		public const string ValidationQuery = @"select count(*) from information_schema.tables t where t.table_type = 'TABLE'";
		public const string GetDocNumber = @"select * from conf where sect = 'USER' and name = @id";
		/// <summary>
		/// The update changes only value; if no USER row has that name, it affects zero rows
		/// instead of creating one.
		/// </summary>
		public const string SetDocNumber = @"update conf set value = @num where sect = 'USER' and name = @id";
		public const string ConfValue = @"select value from conf where sect = @sect and name = @name";
		public const string GpsForUpdate = @"select * from svc_gps where id = @id";

		/// <summary>
		/// Lists the ADMIN entries whose value is exactly the text '0', giving the name and value
		/// of each.
		/// </summary>
		public const string AdminAccessDeniedList = @"select name, value from conf where sect = 'ADMIN' and value = '0'";

		/// <summary>
		/// The id, type, time and message all come from the caller; the type column takes one of
		/// the LogType strings below.
		/// </summary>
		public const string SetLog = @"insert into svc_log(id, type_id, dt_log, msg) values(@id, @type_id, @dt_log, @msg)";

		#region LogType

		public const string LogTypeError = "1";
		public const string LogTypeProblem = "2";
		public const string LogTypeSync = "3";
		public const string LogTypeCheckEphemeris = "4";
		public const string LogTypeGPS = "5";

		#endregion

		//
		// Routes
		//
		public const string Routes = 
@"
select c.id cust_id, c.name cust_name, c.address, c.phone, c.dt_lic, r.dt_plan
from cust c 
join cust_plan r on r.cust_id = c.id 
";

		//
		// Documents
		//
		public const string Docs = @"select * from ord_hd d where d.type_id = @type_id order by dt_doc DESC";

		/// <summary>
		/// DocById and DocForUpdate run the same query, so a change to one does not carry over to
		/// the other.
		/// </summary>
		public const string DocById = @"select * from ord_hd d where d.id = @id";

		/// <summary>
		/// Style 20 of convert gives text that starts with the yyyy-mm-dd date, nvarchar(10) keeps
		/// only that part, and casting back yields midnight of that day. Documents at 09:10 and
		/// 14:35 on one day therefore collapse into a single dt_value row, and the newest day comes
		/// first.
		/// </summary>
		public const string DocDates = 
@"
select distinct cast(convert(nvarchar(10), dt_doc, 20) as datetime) dt_value 
from ord_hd where type_id = @type_id order by dt_value desc
";

		public const string DocDetails = @"select * from ord_det where ord_id = @doc_id";

		//
		// Document for update
		//
		public const string DocForUpdate = @"select * from ord_hd where id = @id";

		//
		// Document details for edit
		//
		public const string DocDetailForUpdate = @"select * from ord_det where id = @id";


		//
		// Document deletion
		//
		public const string DeleteDoc = @"delete from ord_hd where id = @id";
		/// <summary>
		/// Details reference their header through ord_id, while DeleteDocDetailById removes a
		/// single detail row by its own id.
		/// </summary>
		public const string DeleteDocDetails = @"delete from ord_det where ord_id = @id";
		public const string DeleteDocDetailById = @"delete from ord_det where id = @id";

		//
		// Documents total
		//
		public const string DocTotals = @"select sum(d.price*d.cnt*d.qty) total, d.ord_id id from ord_det d group by d.ord_id";
		#endregion

		#region Debets
		public const string DebetsAll = @"select * from deb_hd";

		/// <summary>
		/// Uses the same day truncation as DocDates, but with no type filter and no ordering.
		/// </summary>
		public const string DebetsDates = 
@"
select distinct cast(convert(nvarchar(10), dt_doc, 20) as datetime) dt_value from deb_hd
";

		/// <summary>
		/// Each payment counts as amount times course, with a null course taken as 1. A null state
		/// counts as 0, and only states below 3 are summed. For example, 100 at course 2 plus 50
		/// with no course give a total of 250 for their deb_id. Payments with no deb_id are left
		/// out.
		/// </summary>
		public const string PayedDebets = 
@"select sum(amount*coalesce(course, 1)) total, deb_id id from pay_hd where coalesce(state, 0) < 3 and deb_id is not null group by deb_id";

		/// <summary>
		/// Computes the same sum as PayedDebets for a single debt; it returns no row when that debt
		/// has no counted payments, because grouping an empty set yields no groups.
		/// </summary>
		public const string PayedDebet =
@"select sum(amount*coalesce(course, 1)) total, deb_id id from pay_hd where coalesce(state, 0) < 3 and deb_id = @id group by deb_id";
		#endregion

		#region LookUp tables
		//
		// Lookup tables
		//
		public const string Ref = @"select code id, name, descr, def, ident from ref";

		/// <summary>
		/// Each _LK string down to PriceCategories_LK is an ident value of the ref table, not a
		/// query. Ref returns code as id along with name, descr, def and ident, so a lookup's rows
		/// are those with its ident.
		/// </summary>
		public const string DeliveryType_LK = @"DELIVER_TYPE";

		public const string PayType_LK = @"PAY_TYPE";

		public const string Currency_LK = @"CURR";

		public const string ProdUnit_LK = @"PROD_UNIT";

		public const string TaxType_LK = @"TAX_TYPE";

		public const string PriceCategories_LK = @"PRICE_CATEGOR";

		/// <summary>
		/// Unlike the ident names above, this is a full query: storages are the cust rows whose
		/// cust_type is 2.
		/// </summary>
		public const string Storages_LK = @"select * from cust where cust_type = 2";

		public const string HOSTS_LK = @"select name from ref where ident = 'HOSTS' order by code";

		public const string Customers = "select * from cust Order By name";
		#endregion

		#region Product
		//
		// Products
		//
		public const string ProdGroups = @"select id, name, parent from prod_gr";

		public const string AppProblems = @"select name from ref where ident = 'BUGS' order by code";

		#endregion

		#region Coupures
		//
		// Coupures
		//
		public const string Coupures = @"select * from coupure_hd";

		//
		// Coupure dates
		//
		public const string CoupureDates = 
@"
select distinct cast(convert(nvarchar(10), dt_doc, 20) as datetime) dt_value from coupure_hd
";
		//
		// Coupure details
		//
		public const string CoupureDetails = @"select * from coupure_det where doc_id = @doc_id";

		//
		// Coupure for update
		//
		public const string CoupureForUpdate = @"select * from coupure_hd where id = @id";

		//
		// Coupure details for update
		//
		public const string CoupureDetailForUpdate = @"select * from coupure_det where id = @id";

		//
		// Coupure deletion
		//
		public const string DeleteCoupure = @"delete from coupure_hd where id = @id";
		/// <summary>
		/// Coupure details link to their header through doc_id, not through ord_id as document
		/// details do.
		/// </summary>
		public const string DeleteCoupureDetails = @"delete from coupure_det where doc_id = @id";

		/// <summary>
		/// Each header's total is the sum of nominal times count over its details, so 3 pieces of
		/// nominal 50 and 2 of nominal 100 give 350.
		/// </summary>
		public const string CoupureTotals = @"select sum(nom*cnt) total, doc_id id from coupure_det group by doc_id";
		#endregion

		#region Products
		//
		// Products
		//
		public const string Prod =
@"
select id, name, code, group_id, 
un, un1, un2, un3, un4,
wgt1, wgt2, wgt3, wgt4,
qty1, qty2, qty3, qty4
from prod order by name";

		/// <summary>
		/// The left outer joins keep a product whose group or unit codes have no match, with those
		/// names returned as null; each of the five unit columns is resolved separately against the
		/// PROD_UNIT rows of ref.
		/// </summary>
		public const string ProdById = 
@"
select p.*, gr.name group_name, 
r.name un_name,
r1.name un_name1,
r2.name un_name2,
r3.name un_name3,
r4.name un_name4
from prod p
left outer join prod_gr gr on gr.id = p.group_id
left outer join ref r on r.code = p.un and r.ident = 'PROD_UNIT'
left outer join ref r1 on r1.code = p.un1 and r1.ident = 'PROD_UNIT'
left outer join ref r2 on r2.code = p.un2 and r2.ident = 'PROD_UNIT'
left outer join ref r3 on r3.code = p.un3 and r3.ident = 'PROD_UNIT'
left outer join ref r4 on r4.code = p.un4 and r4.ident = 'PROD_UNIT'
where p.id = @id";

		// Параметры: 0 - товар
		public const string ProdRestByProd = @"select * from prod_rest where prod_id = @prod_id and coalesce(rest, 0) <> 0";
		// Параметры: 0 - склад
		public const string ProdRestByStorage =
@"
select * from prod_rest where dep_id = @storage_id";

		// Параметры: 0 - склад
		public const string ProdRestSumma =
@"
select prod_id, sum(rest) rest from prod_rest 
where dep_id <> @storage_id
group by prod_id";

		// Параметры: 0 - склад
		public const string ProdRestCurStor =
@"
select prod_id, sum(rest) rest from prod_rest 
where dep_id = @storage_id
group by prod_id";

		// Параметры: 0 - товар
		public const string NotCompletedSalesByProd =
@"
select d.dep_id id, sum(det.cnt * coalesce(det.qty, 1)) total 
from ord_det det
join ord_hd d on d.id = det.ord_id
where d.type_id = 2 and d.state < 3 and det.prod_id = @prod_id
group by d.dep_id
";
		// Параметры: 0 - склад
		public const string NotCompletedSalesByStorage =
@"
select det.prod_id id, sum(det.cnt * coalesce(det.qty, 1)) total 
from ord_det det
join ord_hd d on d.id = det.ord_id
where d.type_id = 2 and d.state < 3 and d.dep_id = @storage_id
group by det.prod_id
";
		// Параметры: 0 - тип цены;  1 - ид цены
		public const string ProdPrices =
@"
select * from prod_price
where price_type = @price_type and price_id = @price_id
";

		// Параметры: 0 - товар;  1 - количество
		public const string ProdPriceByCount =
@"
select top(1) * from
(
select *, cast(price_id as numeric) price from prod_price 
where price_type = 1 and prod_id = @prod_id
) a
where a.price <= @count
order by a.price desc
";

		#endregion

		#region Payment
		//
		// Payment
		//
		public const string Payments = @"select * from pay_hd";

		public const string PaymentsDates = 
@"
select distinct cast(convert(nvarchar(10), dt_pay, 20) as datetime) dt_value 
from pay_hd
";

		//
		// Payment for update
		//
		public const string PaymentForUpdate = @"select * from pay_hd where id = @id";

		public const string DeletePayment = @"delete from pay_hd where id = @id";

		/// <summary>
		/// Removes a document's payments only while their state is 0 or null; payments in any other
		/// state stay.
		/// </summary>
		public const string DeletePaymentByDoc = @"delete from pay_hd where ord_id = @id and coalesce(state, 0) = 0";

		public const string GetDocPayedAmount = @"select sum(amount*coalesce(course, 1)) amount from pay_hd where coalesce(state, 0) < 3 and ord_id = @doc_id and id <> @id";

		#endregion

		/// <summary>
		/// The third column is an unnamed empty string, so code that reads this result by position
		/// must count it. Only documents whose state, with null as 0, is above 1 are included,
		/// newest first.
		/// </summary>
		public const string SaleHistory = 
@"
select doc.dt_doc, det.cnt, '', det.price, (det.cnt * det.price * det.qty) amount, unit.name un_name, det.old_cnt, 
old_unit.name old_un
from ord_det det
join ord_hd doc on det.ord_id = doc.id
left outer join ref unit on unit.code = det.un and unit.ident = 'PROD_UNIT'
left outer join ref old_unit on old_unit.code = det.old_un and old_unit.ident = 'PROD_UNIT'
where det.prod_id = @prod_id and doc.cust_id = @cust_id and coalesce(doc.state, 0) > 1
order by doc.dt_doc desc
";
		/// <summary>
		/// The inner join with prod drops detail rows whose product is missing; amount is
		/// cnt*price*qty, so cnt 2, price 10 and qty 6 give 120.
		/// </summary>
		public const string HistoryByCustomer =
@"
select prod.name as prod_name, doc.dt_doc, doc.num, det.cnt, det.price, (det.cnt * det.price * det.qty) amount
from ord_det det
join prod on prod.id = det.prod_id
join ord_hd doc on det.ord_id = doc.id
where doc.cust_id = @cust_id and coalesce(doc.state, 0) > 1
order by doc.dt_doc desc
";
		/// <summary>
		/// cnt sums cnt*qty, but price is a plain average of the detail prices, not weighted by
		/// count: rows priced at 10 and 20 give 15 whatever their counts.
		/// </summary>
		public const string HistoryByCustomerGrouped =
@"
select prod.name as prod_name, sum(det.cnt * det.qty) as cnt, avg(det.price) as price, sum(det.cnt * det.price * det.qty) as amount
from ord_det as det 
join prod ON prod.id = det.prod_id
join ord_hd as doc on det.ord_id = doc.id 
where (doc.cust_id = @cust_id) and (coalesce (doc.state, 0) > 1)
group by det.prod_id, prod.name
";

		#region Fields

		/// <summary>
		/// Name and Id are capitalized, unlike the lowercase database column names in the FN_ group
		/// below.
		/// </summary>
		public const string Name = "Name";
		public const string Id = "Id";


		/// <summary>
		/// FN_DtValue matches the dt_value alias of every dates query, and FN_Total the total alias
		/// of the totals and paid-sum queries, so renaming an alias means changing the constant
		/// too.
		/// </summary>
		public const string FN_Name = "name";
		public const string FN_Id = "id";
		public const string FN_Descr = "descr";
		public const string FN_Ident = "ident";
		public const string FN_DtValue = "dt_value";
		public const string FN_DtPlan = "dt_plan";
		public const string FN_Parent = "parent";

		public const string FN_DocId = "doc_id";
		public const string FN_Nominal = "nom";
		public const string FN_CurrId = "curr_id";

		public const string FN_Count = "cnt";
		public const string FN_OldCount = "old_cnt";
		public const string FN_DtDoc = "dt_doc";
		public const string FN_State = "state";
		public const string FN_Total = "total";
		public const string FN_OrdId = "ord_id";
		public const string FN_CustId = "cust_id";
		public const string FN_CustName = "cust_name";
		public const string FN_TypeId = "type_id";
		public const string FN_Type = "type";
		public const string FN_StorageId = "dep_id";
		public const string FN_Number = "num";
		public const string FN_PayType = "pay_type";
		public const string FN_TaxType = "tax_type";
		public const string FN_DtDelivery = "dt_deliver";
		public const string FN_DeliveryType = "deliver_type";
		public const string FN_PrintState = "print_state";
		public const string FN_Notes = "notes";
		public const string FN_Amount = "amount";
		public const string FN_AmountPayed = "pamount";
		public const string FN_DebetAmount = "deb_amount";
		public const string FN_FirmaId = "firm_id";

		public const string FN_ProdId = "prod_id";
		public const string FN_ProdName = "prod_name";
		public const string FN_UnitId= "un";
		/// <summary>
		/// un_name is the alias under which SaleHistory and ProdById return the unit name, and
		/// old_un is the alias SaleHistory uses for the name of the old unit.
		/// </summary>
		public const string FN_UnitName = "un_name";
		public const string FN_OldUnitName = "old_un";
		public const string FN_Quantity = "qty";
		public const string FN_Price = "price";
		public const string FN_Weight = "wgt";
		public const string FN_Disc = "disc";
		public const string FN_DiscLimit = "disc_limit";

		public const string FN_DebId = "deb_id";
		public const string FN_DtPay = "dt_pay";
		public const string FN_Course = "course";

		public const string FN_NameLong = "name_lg";
		public const string FN_Contact = "contact";
		public const string FN_Address = "address";
		public const string FN_AddressLong = "address_lg";
		public const string FN_Phone = "phone";
		public const string FN_Edrpou = "edrpou";
		public const string FN_Inn = "inn";
		public const string FN_NdsSvid = "nsvid";
		public const string FN_Account = "acc";
		public const string FN_Mfo = "mfo";
		public const string FN_Bank = "bank";

		public const string FN_GroupId = "group_id";
		public const string FN_Code = "code";
		public const string FN_Image = "image";
		public const string FN_RestCount = "rest";
		public const string FN_Barcode = "ean";
		/// <summary>
		/// The weight, unit and quantity names numbered 1 to 4 match the wgt1–wgt4, un1–un4 and
		/// qty1–qty4 columns that Prod selects.
		/// </summary>
		public const string FN_Weight1 = "wgt1";
		public const string FN_Barcode1 = "ean1";
		public const string FN_Unit1Id= "un1";
		public const string FN_Quantity1 = "qty1";
		public const string FN_Weight2 = "wgt2";
		public const string FN_Barcode2 = "ean2";
		public const string FN_Unit2Id= "un2";
		public const string FN_Quantity2 = "qty2";
		public const string FN_Weight3 = "wgt3";
		public const string FN_Barcode3 = "ean3";
		public const string FN_Unit3Id= "un3";
		public const string FN_Quantity3 = "qty3";
		public const string FN_Weight4 = "wgt4";
		public const string FN_Barcode4 = "ean4";
		public const string FN_Unit4Id= "un4";
		public const string FN_Quantity4 = "qty4";

		public const string FN_PayNal = "price_n";
		public const string FN_PayBnal = "price_bn";

		public const string FN_Def = "def";

		public const string FN_LicNumber = "nlic";
		public const string FN_LicDate = "dt_lic";

		public const string FN_X = "x";
		public const string FN_Y = "y";
		public const string FN_Value = "value";
		public const string FN_Satellites = "satellites";
		public const string FN_Altitude = "altitude";
		public const string FN_Angle = "angle";
		public const string FN_Speed = "speed";
		public const string FN_Latitude = "latitude";
		public const string FN_Longitude = "longitude";
		public const string FN_PointDate = "dt_point";

		public const string FN_CustType = "cust_type";

		public const string FN_PriceType = "price_type";
		public const string FN_PriceId = "price_id";
		public const string FN_OldCountDate = "old_cnt_date";

		public const string FN_Spec = "spec";
		public const string FN_ParentId = "parent_id";
		public const string FN_Parent2Id = "parent2_id";
		#endregion

		//
		// Подсказки для комментариев пользователя:
		public const string GetDocumentComments = 
@"select top(8) c.value from conf c 
                                                        where c.sect = 'DOC_NOTES' order by c.name desc";
		/// <summary>
		/// Both queries return at most 8 values of one conf section, taking the highest names
		/// first.
		/// </summary>
		public const string GetGoodsPositionComments =
@"select top(8) c.value from conf c 
                                                         where c.sect = 'DOC_ITEM_NOTES' order by c.name desc";

		#region Params

		/// <summary>
		/// Each parameter name includes the @ and must match the placeholder written in the query
		/// text exactly.
		/// </summary>
		public const string Prm_Id = "@id";
		public const string Prm_CustId = "@cust_id";
		public const string Prm_DocId = "@doc_id";
		public const string Prm_TypeId = "@type_id";
		public const string Prm_ProdId = "@prod_id";
		public const string Prm_DocNumber = "@num";
		public const string Prm_ConfSect = "@sect";
		public const string Prm_ConfName = "@name";
		public const string Prm_StorageId = "@storage_id";
		public const string Prm_PriceId = "@price_id";
		public const string Prm_PriceType = "@price_type";
		public const string Prm_Count = "@count";

		#endregion

	}
}
