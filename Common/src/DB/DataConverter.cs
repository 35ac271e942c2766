/*
 * Converts between local DataRow objects and data objects in both directions. Each "RowToDto"
 * method reads named columns from one row into a new object and keeps no state between calls. Each
 * "Set...RowData" method overwrites named columns of a row the caller already holds; it does not
 * create the row, add it to a table or save it. The setters send nullable members through
 * ToDbNull. For the document, payment, coupure and coupure detail entities, the setter writes the
 * same columns that the matching reader casts, so values round-trip only while the column types
 * stay as those casts expect.
 */
using System;
using System.Data;
using Common.Classes;

namespace Common.DB
{
    /// <summary>
    /// Maps local database rows to data objects and back. Readers index columns by name, so a
    /// renamed or missing column throws when the row is read.
    /// </summary>
    public static class DataConverter
    {
        /// <summary>
        /// Null becomes DBNull because a DataRow column does not accept a plain null. Any non-null
        /// value, a nullable holding a value included, passes through unchanged.
        /// </summary>
        public static object ToDbNull(object value)
        {
            // Boxing an empty nullable yields a null reference. So a DateTime? with no value
            // reaches this method as null and comes back as DBNull.Value, while a DateTime?
            // holding a date is returned boxed as a DateTime.
            return value ?? DBNull.Value;
        }


        //shortSimpleDict
        public static ShortSimpleDictionaryDto ShortSimpleDictionaryRowToDto(DataRow row)
        {
            // A direct cast such as (short) throws if the column is DBNull or holds another type.
            // "as" casts return null in both cases, so only the nullable members tolerate empty
            // columns.
            return new ShortSimpleDictionaryDto
            {
                Id = (short)row["id"],
                Name = row["name"] as string,
                Description = row["descr"] as string,
                Default = row["def"] as bool?,
                Ident = row["ident"] as string
            };
        }

        //intSimpleDict
        public static IntSimpleDictionaryDto IntSimpleDictionaryRowToDto(DataRow row)
        {
            // Here the cast unboxes, and unboxing needs the exact boxed type. If "id" stores a
            // short, (int) throws InvalidCastException instead of widening it. The same rule
            // applies to the "as int?" and "as short?" reads: a boxed short 5 read "as int?" gives
            // null.
            return new IntSimpleDictionaryDto
            {
                Id = (int)row["id"],
                Name = row["name"] as string,
                Description = row["descr"] as string,
                Default = row["def"] as bool?,
                Ident = row["ident"] as string
            };
        }

        //route
        public static RouteDto RouteRowToDto(DataRow row)
        {
            // dt_plan is read as a short, not as a date, so the column must hold a small integer.
            return new RouteDto
            {
                CustomerId = (int)row["cust_id"],
                CustomerName = row["cust_name"] as string,
                PlanDate = (short)row["dt_plan"],
                CustomerAddress1 = row["address"] as string,
                CustomerPhone = row["phone"] as string,
                LicenceExpiry = row["dt_lic"] as DateTime?
            };
        }

        //doc
        public static DocDto DocRowToDto(DataRow row)
        {
            // Id, type_id, dt_doc, cust_id, pay_type and tax_type must never be DBNull, because
            // their direct casts throw.
            return new DocDto
            {
                Id = (Guid)row["id"],
                ParentId = row["parent_id"] as Guid?,
                Parent2Id = row["parent2_id"] as Guid?,
                DocType = (DocType)row["type_id"],
                StorageId = row["dep_id"] as int?,
                DocDate = (DateTime)row["dt_doc"],
                Number = row["num"] as string,
                CustomerId = (int)row["cust_id"],
                PayType = (PayType)row["pay_type"],
                TaxType = (TaxType)row["tax_type"],
                DeliveryDate = row["dt_deliver"] as DateTime?,
                DeliveryTypeId = row["deliver_type"] as short?,
                PriceType = row["price_type"] == DBNull.Value ? PriceType.Unknown : (PriceType)row["price_type"],
                PriceId = row["price_id"] as string,
                State = row["state"] == DBNull.Value ? DocState.New : (DocState)row["state"],
                PrintState = row["print_state"] as bool?,
                Notes = row["notes"] as string,
                FirmaId = row["firm_id"] as int?,
                DebetId = row["deb_id"] as int?,
                Discount = row["disc"] as short?
            };
        }

        //docDetail
        public static DocDetailDto DocDetailRowToDto(DataRow row)
        {
            // Id is read as nullable; SetDocDetailRowData writes a null back as DBNull.
            return new DocDetailDto
            {
                Id = row["id"] as Guid?,
                ProdId = (int)row["prod_id"],
                Count = (decimal)row["cnt"],
                UnitType = row["un"] as short?,
                Quantity = row["qty"] as int?,
                Price = (decimal)row["price"],
                PriceId = row["price_id"] as int?,
                Weight = row["wgt"] as decimal?,
                OldCount = row["old_cnt"] as decimal?,
                OldCountDate = row["old_cnt_date"] as DateTime?,
                OldUnitType = row["old_un"] as short?,
                Notes = row["notes"] as string
            };
        }
        //total
        public static TotalDto DocTotalRowToDto(DataRow row)
        {
            // DocTotalRowToDto and DocIntTotalRowToDto differ only in the type expected in
            // "total". Using the wrong one gives a null Total rather than an error.
            return new TotalDto
            {
                Id = (Guid)row["id"],
                Total = row["total"] as decimal?

            };
        }
        /// <summary>
        /// Example: a boxed int 3 in "total" gives Total 3. A boxed decimal 3.0 in the same column
        /// gives null, and so does DBNull.
        /// </summary>
        public static TotalDto DocIntTotalRowToDto(DataRow row)
        {
            return new TotalDto
            {
                Id = (Guid)row["id"],
                Total = row["total"] as int?

            };
        }

        /// <summary>
        /// Fills IntId instead of the Guid Id, because this query keys its totals by an integer.
        /// </summary>
        public static TotalDto NotCompletedSalesRowToDto(DataRow row)
        {
            // Both columns are read with "as", so a DBNull or non-int id gives IntId null instead
            // of throwing. The Guid Id keeps its default value.
            return new TotalDto
            {
                IntId = row["id"] as int?,
                Total = row["total"] as decimal?

            };
        }

        /// <summary>
        /// Writes enums such as pay_type and tax_type as boxed enum values, but type_id as an int.
        /// Only the listed members go through ToDbNull. deb_id is read by DocRowToDto but never
        /// written here.
        /// </summary>
        public static void SetDocRowData(DocDto item, DataRow row)
        {
            // The row must already belong to a table with all these columns. Naming a column that
            // does not exist throws before the remaining columns are written, leaving the row
            // partly updated.
            row["type_id"] = (int)item.DocType;
            row["id"] = item.Id;
            row["dt_doc"] = item.DocDate;
            row["num"] = item.Number;
            row["cust_id"] = item.CustomerId;
            // The stored form of an enum depends on the column's DataType. DocRowToDto later
            // unboxes pay_type and tax_type directly, so DBNull must never reach these two
            // columns.
            row["pay_type"] = item.PayType;
            row["tax_type"] = item.TaxType;
            row["dt_deliver"] = ToDbNull(item.DeliveryDate);
            row["deliver_type"] = ToDbNull(item.DeliveryTypeId);
            // If State is null, the column becomes DBNull. DocRowToDto then reads it back as
            // DocState.New, not as null.
            row["state"] = ToDbNull(item.State);
            row["print_state"] = ToDbNull(item.PrintState);
            row["notes"] = ToDbNull(item.Notes);
            row["firm_id"] = ToDbNull(item.FirmaId);
            row["dep_id"] = ToDbNull(item.StorageId);
            // In the same way, a null PriceType stored here reads back as PriceType.Unknown.
            row["price_type"] = ToDbNull(item.PriceType);
            row["price_id"] = ToDbNull(item.PriceId);
            row["parent_id"] = ToDbNull(item.ParentId);
            row["parent2_id"] = ToDbNull(item.Parent2Id);
            // Discount is read back "as short?". If the disc column stores a wider integer type,
            // the value returns as null.
            row["disc"] = ToDbNull(item.Discount);

        }

        /// <summary>
        /// ord_id is written from DocId, but DocDetailRowToDto never reads it back.
        /// </summary>
        public static void SetDocDetailRowData(DocDetailDto item, DataRow row)
        {
            row["id"] = ToDbNull(item.Id);
            row["ord_id"] = item.DocId;
            row["prod_id"] = item.ProdId;
            // cnt, prod_id and price are written without ToDbNull. DocDetailRowToDto casts them
            // directly, so they must always hold values.
            row["cnt"] = item.Count;
            row["un"] = ToDbNull(item.UnitType);
            row["qty"] = ToDbNull(item.Quantity);
            row["price"] = item.Price;
            row["price_id"] = ToDbNull(item.PriceId);
            row["wgt"] = ToDbNull(item.Weight);
            row["old_cnt"] = ToDbNull(item.OldCount);
            row["old_cnt_date"] = ToDbNull(item.OldCountDate);
            row["notes"] = item.Notes;
            row["old_un"] = ToDbNull(item.OldUnitType);
        }
        //payment
        public static PaymentDto PaymentRowToDto(DataRow row)
        {
            // id, dt_pay, type_id and amount are unboxed directly, so DBNull in any of them
            // throws. type_id must be a boxed short here.
            return new PaymentDto
            {
                Id = (Guid)row["id"],
                DocDate = (DateTime)row["dt_pay"],
                Number = row["num"] as string,
                TypeId = (short)row["type_id"],
                FirmaId = row["firm_id"] as int?,
                DebetId = row["deb_id"] as int?,
                OrderId = row["ord_id"] as Guid?,
                CustomerId = row["cust_id"] as int?,
                Summa = (decimal)row["amount"],
                CurrencyId = row["curr_id"] as short?,
                Course = row["course"] as decimal?,
                State = row["state"] as short?

            };
        }
        /// <summary>
        /// cust_id is assigned twice. The second assignment, through ToDbNull, is the one that
        /// stays.
        /// </summary>
        public static void SetPaymentRowData(PaymentDto item, DataRow row)
        {
            // This setter writes every column that PaymentRowToDto reads. A payment therefore
            // round-trips through a row as long as the column types match the casts.
            row["id"] = item.Id;
            row["cust_id"] = ToDbNull(item.CustomerId);
            row["dt_pay"] = item.DocDate;
            row["num"] = item.Number;
            // TypeId is written directly, which matches the non-nullable (short) read in
            // PaymentRowToDto.
            row["type_id"] = item.TypeId;
            row["firm_id"] = ToDbNull(item.FirmaId);
            row["deb_id"] = ToDbNull(item.DebetId);
            row["ord_id"] = ToDbNull(item.OrderId);
            row["cust_id"] = ToDbNull(item.CustomerId);
            row["amount"] = item.Summa;
            row["curr_id"] = ToDbNull(item.CurrencyId);
            row["course"] = ToDbNull(item.Course);
            row["state"] = ToDbNull(item.State);
        }
        //debet
        public static DebetDto DebetRowToDto(DataRow row)
        {
            // This reader also takes type_id, but "as short?" makes a DBNull value give a null
            // PaymentType. The payment reader instead throws on DBNull.
            return new DebetDto
            {
                Id = (int)row["id"],
                DocDate = (DateTime)row["dt_doc"],
                PayDate = row["dt_pay"] as DateTime?,
                Number = row["num"] as string,
                FirmaId = row["firm_id"] as int?,
                CustomerId = (int)row["cust_id"],
                DocAmount = (decimal)row["amount"],
                PayedAmount = row["pamount"] as decimal?,
                CurrencyId = row["curr_id"] as short?,
                PaymentType = row["type_id"] as short?
            };
        }
        //debetПолучено
        public static DebetPayed DebetPayedRowToDto(DataRow row)
        {
            // A DBNull or non-decimal total gives null, but id is unboxed and must be an int.
            return new DebetPayed
            {
                Id = (int)row["id"],
                Total = row["total"] as decimal?
            };
        }
        //customer
        public static CustomerDto CustomerRowToDto(DataRow row)
        {
            // cust_type is cast directly to CustomerType, so a DBNull customer type throws. x and
            // y must be boxed doubles; a float or decimal column gives null coordinates.
            return new CustomerDto
            {
                Id = (int)row["id"],
                Name = row["name"] as string,
                LongName = row["name_lg"] as string,
                Contact = row["contact"] as string,
                Address1 = row["address"] as string,
                Address2 = row["address_lg"] as string,
                Phone = row["phone"] as string,
                Edrpou = row["edrpou"] as string,
                Inn = row["inn"] as string,
                TaxDocNumber = row["nsvid"] as string,
                Account = row["acc"] as string,
                Mfo = row["mfo"] as string,
                Bank = row["bank"] as string,
                LicenceNumber = row["nlic"] as string,
                LicenceExpiry = row["dt_lic"] as DateTime?,
                X = row["x"] as double?,
                Y = row["y"] as double?,
                CustType = (CustomerType)row["cust_type"],
                PriceId = row["price_id"] as string,
                Discount = row["disc"] as short?
            };
        }

        //coupure
        public static CoupureDto CoupureRowToDto(DataRow row)
        {
            // Only id and dt_doc are required. The other three columns tolerate DBNull and match
            // the ToDbNull writes in SetCoupureRowData.
            return new CoupureDto
            {
                Id = (Guid)row["id"],
                DocDate = (DateTime)row["dt_doc"],
                State = row["state"] as short?,
                CurrencyId = row["curr_id"] as short?,
                Course = row["course"] as decimal?
            };
        }
        //coupureDetail
        public static CoupureDetailDto CoupureDetailRowToDto(DataRow row)
        {
            // All four members are direct casts, so every column must be non-null with exactly the
            // expected type.
            return new CoupureDetailDto
            {
                Id = (Guid)row["id"],
                CoupureId = (Guid)row["doc_id"],
                Nominal = (int)row["nom"],
                Count = (int)row["cnt"]
            };
        }
        //coupure
        public static void SetCoupureRowData(CoupureDto item, DataRow row)
        {
            // This writes the same five columns that CoupureRowToDto reads. State, currency and
            // course may be null and are stored as DBNull.
            row["id"] = item.Id;
            row["dt_doc"] = item.DocDate;
            row["state"] = ToDbNull(item.State);
            row["curr_id"] = ToDbNull(item.CurrencyId);
            row["course"] = ToDbNull(item.Course);
        }
        //coupureDetail
        public static void SetCoupureDetailRowData(CoupureDetailDto item, DataRow row)
        {
            // Every value is written directly. The same columns are unboxed directly on reading,
            // so a coupure detail round-trips unchanged.
            row["id"] = item.Id;
            row["doc_id"] = item.CoupureId;
            row["nom"] = item.Nominal;
            row["cnt"] = item.Count;
        }
        //prodRest
        public static ProdRestDto ProdRestRowToDto(DataRow row)
        {
            // The product id comes from the "id" column here, while the other readers use
            // "prod_id". Each of the four numbered slots pairs an un column with its own wgt and
            // qty columns, and any slot may be DBNull.
            return new ProdRestDto
            {
                GroupId = row["group_id"] as int?,
                ProdId = (int)row["id"],
                ProdName = row["name"] as string,
                ProdCode = row["code"] as string,
                UnitTypeId = row["un"] as short?,
                UnitTypeId1 = row["un1"] as short?,
                UnitTypeId2 = row["un2"] as short?,
                UnitTypeId3 = row["un3"] as short?,
                UnitTypeId4 = row["un4"] as short?,
                Weight1 = row["wgt1"] as decimal?,
                Weight2 = row["wgt2"] as decimal?,
                Weight3 = row["wgt3"] as decimal?,
                Weight4 = row["wgt4"] as decimal?,
                Quantity1 = row["qty1"] as int?,
                Quantity2 = row["qty2"] as int?,
                Quantity3 = row["qty3"] as int?,
                Quantity4 = row["qty4"] as int?
            };
        }
        //rest
        public static RestDto RestRowToDto(DataRow row)
        {
            // id, dep_id and prod_id must all be present and hold ints. Only rest may be DBNull.
            return new RestDto
            {
                Id = (int)row["id"],
                StorageId = (int)row["dep_id"],
                ProdId = (int)row["prod_id"],
                RestCount = row["rest"] as decimal?
            };
        }
        //rest Simple
        public static RestDto RestRowToDtoSimple(DataRow row)
        {
            // Only prod_id and rest are indexed, so this version works on result rows without id
            // or dep_id columns. The full reader would throw on such rows. Id and StorageId keep
            // their default values.
            return new RestDto
            {
                ProdId = (int)row["prod_id"],
                RestCount = row["rest"] as decimal?
            };
        }
        //prodPrice
        public static ProdPriceDto ProdPriceRowToDto(DataRow row)
        {
            // Both price columns are nullable, so a product with only one price type set still
            // maps. Only id and prod_id must be ints.
            return new ProdPriceDto
            {
                Id = (int)row["id"],
                ProdId = (int)row["prod_id"],
                PriceNal = row["price_n"] as decimal?,
                PriceBnal = row["price_bn"] as decimal?,
                Specification = row["spec"] as short?
            };
        }
        //prodGroup
        public static ProductGroupDto ProdGroupRowToDto(DataRow row)
        {
            // A DBNull parent gives ParentId null instead of throwing.
            return new ProductGroupDto
            {
                Id = (int)row["id"],
                Name = row["name"] as string,
                ParentId = row["parent"] as int?
            };
        }
        //gps
        public static void SetGpsRowData(GpsDto item, DataRow row)
        {
            // No other method here reads this table back. The row gets exactly the columns written
            // in this method.
            row["id"] = item.Id;
            // When no fix time is given, the point is stamped with the device's local time at the
            // moment the row is written.
            row["dt_point"] = item.PointDate ?? DateTime.Now;
            // Longitude and latitude are written without ToDbNull, while the optional telemetry
            // columns below become DBNull when their members are null.
            row["longitude"] = item.Longitude;
            row["latitude"] = item.Latitude;
            row["speed"] = ToDbNull(item.Speed);
            row["angle"] = ToDbNull(item.Angle);
            row["altitude"] = ToDbNull(item.Altitude);
            row["satellites"] = ToDbNull(item.Satellites);
            row["type"] = ToDbNull(item.Type);
            row["type_id"] = ToDbNull(item.TypeId);
        }
        //saleHistory
        public static SaleHistoryDto SaleHistoryRowToDto(DataRow row)
        {
            // Unlike the nullable reads elsewhere, old_cnt has an explicit DBNull check that maps
            // to 0. Example: DBNull gives 0 and a boxed 2.5 gives 2.5, but a non-decimal value
            // throws.
            return new SaleHistoryDto
            {
                DocDate = (DateTime)row["dt_doc"],
                Count = (decimal)row["cnt"],
                UnitTypeName = row["un_name"] as string,
                Price = (decimal)row["price"],
                Summa = (decimal)row["amount"],
                OldCount = row["old_cnt"] == DBNull.Value ? 0 : (decimal)row["old_cnt"],
                OldUnitTypeName = row["old_un"] as string
            };
        }
        //historyByCustomer
        public static HistoryByCustomerDto HistoryByCustomerRowToDto(DataRow row)
        {
            // Only the product name and the number may be missing. The date and the three numeric
            // columns are unboxed directly.
            return new HistoryByCustomerDto
            {
                ProductName = row["prod_name"] as string,
                DocDate = (DateTime)row["dt_doc"],
                Number = row["num"] as string,
                Count = (decimal)row["cnt"],
                Price = (decimal)row["price"],
                Summa = (decimal)row["amount"]
            };
        }
        //historyByCustomerGrouped
        public static HistoryByCustomerGroupedDto HistoryByCustomerGroupedRowToDto(DataRow row)
        {
            // The "price" column fills AvgPrice, so the query supplies the average under that
            // name. All three numeric columns must be non-null decimals.
            return new HistoryByCustomerGroupedDto
            {
                ProductName = row["prod_name"] as string,
                AvgPrice = (decimal)row["price"],
                Count = (decimal)row["cnt"],
                Summa = (decimal)row["amount"]
            };
        }
    }
}
