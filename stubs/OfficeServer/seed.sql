-- Seed of the office server stand-in's own data (SQLite). Run once when the data file does not
-- exist yet. The data tables are the handheld's tables (notes: schema.md); columns whose name
-- starts with sv_ belong to the server and never reach the handheld. sv_user marks a row that
-- belongs to one agent; rows without it go to every agent.

-- agents allowed to synchronise (an empty pass accepts any password)
create table sv_users (name nvarchar(50) collate nocase primary key, pass nvarchar(50), descr nvarchar(100));
insert into sv_users values ('agent1', '', 'Петренко Иван');
insert into sv_users values ('agent2', '', 'Сидоренко Олег');

-- what the handheld synchronises: group 'rda' is pulled by remote data access, 'DOC' goes both ways
create table sv_items (id int primary key, name nvarchar(50) not null, group_name nvarchar(20) not null, direction nvarchar(20) not null, is_log bit not null, descr nvarchar(100));
create table sv_item_ddl (item_id int not null, ord int not null, ddl nvarchar(500) not null, primary key (item_id, ord));
insert into sv_items values (1, 'conf', 'REF', 'DownloadOnly', 0, 'Настройки');
insert into sv_items values (2, 'ref', 'REF', 'DownloadOnly', 0, 'Справочники');
insert into sv_items values (3, 'cust', 'REF', 'DownloadOnly', 0, 'Клиенты');
insert into sv_items values (4, 'cust_plan', 'REF', 'DownloadOnly', 0, 'Маршрут');
insert into sv_items values (5, 'prod_gr', 'REF', 'DownloadOnly', 0, 'Группы товаров');
insert into sv_items values (6, 'prod', 'REF', 'DownloadOnly', 0, 'Товары');
insert into sv_items values (7, 'prod_price', 'REF', 'DownloadOnly', 0, 'Цены');
insert into sv_items values (8, 'prod_rest', 'rda', 'DownloadOnly', 0, 'Остатки');
insert into sv_items values (9, 'deb_hd', 'rda', 'DownloadOnly', 0, 'Долги');
insert into sv_items values (10, 'ord_hd', 'DOC', 'Bidirectional', 0, 'Документы');
insert into sv_items values (11, 'ord_det', 'DOC', 'Bidirectional', 0, 'Строки документов');
insert into sv_items values (12, 'pay_hd', 'DOC', 'Bidirectional', 0, 'Оплаты');
insert into sv_items values (13, 'coupure_hd', 'DOC', 'Bidirectional', 0, 'Купюры');
insert into sv_items values (14, 'coupure_det', 'DOC', 'Bidirectional', 0, 'Строки купюр');
insert into sv_items values (15, 'svc_gps', 'DOC', 'UploadOnly', 1, 'GPS');
insert into sv_items values (16, 'svc_log', 'DOC', 'UploadOnly', 1, 'Журнал');
insert into sv_item_ddl values (6, 1, 'create index ix_prod_group on prod (group_id)');
insert into sv_item_ddl values (7, 1, 'create index ix_prod_price_prod on prod_price (prod_id)');
insert into sv_item_ddl values (8, 1, 'create index ix_prod_rest_prod on prod_rest (prod_id)');
insert into sv_item_ddl values (9, 1, 'create index ix_deb_hd_cust on deb_hd (cust_id)');
insert into sv_item_ddl values (11, 1, 'create index ix_ord_det_ord on ord_det (ord_id)');
insert into sv_item_ddl values (14, 1, 'create index ix_coupure_det_doc on coupure_det (doc_id)');

create table conf (sect nvarchar(50) collate nocase not null, name nvarchar(50) collate nocase not null, value nvarchar(255), sv_user nvarchar(50) collate nocase, primary key (sect, name, sv_user));
create table ref (ident nvarchar(20) collate nocase not null, code smallint not null, name nvarchar(100), descr nvarchar(255), def bit, primary key (ident, code));
create table cust (id int primary key, name nvarchar(100), name_lg nvarchar(255), contact nvarchar(100), address nvarchar(255), address_lg nvarchar(255), phone nvarchar(50), edrpou nvarchar(20), inn nvarchar(20), nsvid nvarchar(20), acc nvarchar(30), mfo nvarchar(10), bank nvarchar(100), nlic nvarchar(30), dt_lic datetime, x float, y float, cust_type smallint not null, price_id nvarchar(10), disc smallint);
create table cust_plan (cust_id int not null, dt_plan smallint not null, sv_user nvarchar(50) collate nocase, primary key (cust_id, dt_plan, sv_user));
create table deb_hd (id int primary key, dt_doc datetime not null, dt_pay datetime, num nvarchar(20), firm_id int, cust_id int not null, amount numeric(18,2) not null, pamount numeric(18,2), curr_id smallint, type_id smallint);
create table pay_hd (id uniqueidentifier primary key, dt_pay datetime not null, num nvarchar(20), type_id smallint not null, firm_id int, deb_id int, ord_id uniqueidentifier, cust_id int, amount numeric(18,2) not null, curr_id smallint, course numeric(18,4), state smallint);
create table ord_hd (id uniqueidentifier primary key, parent_id uniqueidentifier, parent2_id uniqueidentifier, type_id smallint not null, dep_id int, dt_doc datetime not null, num nvarchar(20), cust_id int not null, pay_type smallint not null, tax_type smallint not null, dt_deliver datetime, deliver_type smallint, price_type smallint, price_id nvarchar(10), state smallint, print_state bit, notes nvarchar(255), firm_id int, deb_id int, disc smallint);
create table ord_det (id uniqueidentifier primary key, ord_id uniqueidentifier not null, prod_id int not null, cnt numeric(18,3) not null, un smallint, qty int, price numeric(18,2) not null, price_id int, wgt numeric(18,3), old_cnt numeric(18,3), old_cnt_date datetime, old_un smallint, notes nvarchar(255));
create table prod (id int primary key, name nvarchar(100), code nvarchar(20), group_id int, un smallint, un1 smallint, un2 smallint, un3 smallint, un4 smallint, wgt1 numeric(18,3), wgt2 numeric(18,3), wgt3 numeric(18,3), wgt4 numeric(18,3), qty1 int, qty2 int, qty3 int, qty4 int);
create table prod_gr (id int primary key, name nvarchar(100), parent int);
create table prod_rest (id int primary key, dep_id int not null, prod_id int not null, rest numeric(18,3));
create table prod_price (id int primary key, prod_id int not null, price_type smallint not null, price_id nvarchar(10) collate nocase, price_n numeric(18,2), price_bn numeric(18,2), spec smallint);
create table coupure_hd (id uniqueidentifier primary key, dt_doc datetime not null, state smallint, curr_id smallint, course numeric(18,4));
create table coupure_det (id uniqueidentifier primary key, doc_id uniqueidentifier not null, nom int not null, cnt int not null);
create table svc_gps (id uniqueidentifier primary key, dt_point datetime not null, longitude float not null, latitude float not null, speed float, angle float, altitude float, satellites float, type smallint, type_id int);
create table svc_log (id uniqueidentifier primary key, type_id nvarchar(5), dt_log datetime, msg nvarchar(255));

-- settings of each agent, then the common ones
insert into conf values ('USER', 'NAME', 'Петренко Иван', 'agent1');
insert into conf values ('USER', 'PRICE_DEF', '0', 'agent1');
insert into conf values ('USER', 'DEP', '10', 'agent1');
insert into conf values ('USER', 'FIRM', '1', 'agent1');
insert into conf values ('USER', 'MAX_DOC_ITEMS_COUNT', '50', 'agent1');
insert into conf values ('USER', 'REQUEST_NUM', '100', 'agent1');
insert into conf values ('USER', 'SALE_NUM', '200', 'agent1');
insert into conf values ('USER', 'STORCHECK_NUM', '300', 'agent1');
insert into conf values ('USER', 'GOODBACK_NUM', '400', 'agent1');
insert into conf values ('USER', 'PAYMENT_NUM', '500', 'agent1');
insert into conf values ('USER', 'NAME', 'Сидоренко Олег', 'agent2');
insert into conf values ('USER', 'PRICE_DEF', '2', 'agent2');
insert into conf values ('USER', 'DEP', '11', 'agent2');
insert into conf values ('USER', 'FIRM', '2', 'agent2');
insert into conf values ('USER', 'MAX_DOC_ITEMS_COUNT', '30', 'agent2');
insert into conf values ('USER', 'REQUEST_NUM', '1000', 'agent2');
insert into conf values ('USER', 'SALE_NUM', '2000', 'agent2');
insert into conf values ('USER', 'STORCHECK_NUM', '3000', 'agent2');
insert into conf values ('USER', 'GOODBACK_NUM', '4000', 'agent2');
insert into conf values ('USER', 'PAYMENT_NUM', '5000', 'agent2');
insert into conf values ('ADMIN', 'PRICE_EDIT', '0', 'agent2');
insert into conf values ('ADMIN', 'SmsAllowResp', '1', null);
insert into conf values ('ADMIN', 'SmsCommands', 'SYNC', null);
insert into conf values ('ADMIN', 'SmsAllowedNumbers', '+380501112233', null);
insert into conf values ('DOC_NOTES', '1', 'Позвонить перед доставкой', null);
insert into conf values ('DOC_NOTES', '2', 'Доставка до обеда', null);
insert into conf values ('DOC_ITEM_NOTES', '1', 'Акционный товар', null);

insert into ref values ('PAY_TYPE', 1, 'Наличные', '1', 1);
insert into ref values ('PAY_TYPE', 2, 'Безналичные', '2', 0);
insert into ref values ('TAX_TYPE', 1, 'С НДС', '20', 1);
insert into ref values ('TAX_TYPE', 2, 'Без НДС', '0', 0);
insert into ref values ('DELIVER_TYPE', 1, 'Доставка', null, 1);
insert into ref values ('DELIVER_TYPE', 2, 'Самовывоз', null, 0);
insert into ref values ('CURR', 1, 'грн', null, 1);
insert into ref values ('CURR', 2, 'USD', null, 0);
insert into ref values ('PROD_UNIT', 1, 'шт', null, 1);
insert into ref values ('PROD_UNIT', 2, 'уп', null, 0);
insert into ref values ('PROD_UNIT', 3, 'ящ', null, 0);
insert into ref values ('PROD_UNIT', 4, 'кг', null, 0);
insert into ref values ('PRICE_CATEGOR', 1, 'Розница', null, 1);
insert into ref values ('PRICE_CATEGOR', 2, 'Опт', null, 0);

insert into cust (id, name, address, phone, edrpou, bank, mfo, acc, cust_type) values (1, 'ООО "Северный торг"', 'г. Киев, ул. Лесная, 5', '044-201-10-10', '30112233', 'ПриватБанк', '305299', '26001012345', 1);
insert into cust (id, name, address, phone, edrpou, cust_type) values (2, 'ЧП Коваленко', 'г. Киев, ул. Садовая, 12', '044-202-20-20', '2901020304', 1);
insert into cust (id, name, address, cust_type) values (10, 'Склад Центральный', 'г. Киев, ул. Складская, 1', 2);
insert into cust (id, name, address, cust_type) values (11, 'Склад Южный', 'г. Киев, ул. Южная, 7', 2);
insert into cust (id, name, contact, address, phone, inn, nlic, dt_lic, x, y, cust_type, price_id, disc) values (100, 'Магазин "Ромашка"', 'Мельник Анна', 'г. Киев, ул. Цветочная, 3', '067-100-00-01', '1234567890', 'АА123456', '2027-06-30 00:00:00', 30.5234, 50.4501, 0, 'A', 0);
insert into cust (id, name, contact, address, phone, nlic, dt_lic, x, y, cust_type, price_id, disc) values (101, 'Кафе "Уют"', 'Бондарь Олег', 'г. Киев, пр. Победы, 44', '067-100-00-02', 'АБ654321', '2026-11-30 00:00:00', 30.4410, 50.4560, 0, 'B', 5);
insert into cust (id, name, contact, address, phone, cust_type, price_id, disc) values (102, 'Продукты 24', 'Ткаченко Ирина', 'г. Киев, ул. Ночная, 24', '067-100-00-03', 0, 'A', 0);
insert into cust (id, name, contact, address, phone, cust_type, price_id, disc) values (103, 'Минимаркет "Берёзка"', 'Лысенко Павел', 'г. Киев, ул. Берёзовая, 8', '067-100-00-04', 0, 'B', 3);
insert into cust (id, name, contact, address, phone, cust_type, price_id, disc) values (104, 'Гастроном №5', 'Шевчук Мария', 'г. Киев, ул. Центральная, 5', '067-100-00-05', 0, 'A', 0);

insert into cust_plan values (100, 1, 'agent1');
insert into cust_plan values (101, 1, 'agent1');
insert into cust_plan values (102, 3, 'agent1');
insert into cust_plan values (100, 5, 'agent1');
insert into cust_plan values (104, 8, 'agent1');
insert into cust_plan values (103, 2, 'agent2');
insert into cust_plan values (104, 4, 'agent2');

insert into prod_gr values (1, 'Напитки', null);
insert into prod_gr values (2, 'Соки', 1);
insert into prod_gr values (3, 'Воды', 1);
insert into prod_gr values (4, 'Кондитерские изделия', null);

insert into prod (id, name, code, group_id, un, un1, qty1, wgt1, un2, qty2, wgt2) values (1, 'Сок яблочный 1л', '1001', 2, 1, 3, 12, 12.6, null, null, null);
insert into prod (id, name, code, group_id, un, un1, qty1, wgt1, un2, qty2, wgt2) values (2, 'Сок апельсиновый 1л', '1002', 2, 1, 3, 12, 12.6, null, null, null);
insert into prod (id, name, code, group_id, un, un1, qty1, wgt1, un2, qty2, wgt2) values (3, 'Вода минеральная 1.5л', '1101', 3, 1, 2, 6, 9.3, 3, 36, 55.8);
insert into prod (id, name, code, group_id, un, un1, qty1, wgt1, un2, qty2, wgt2) values (4, 'Вода питьевая 5л', '1102', 3, 1, 2, 2, 10.2, null, null, null);
insert into prod (id, name, code, group_id, un, un1, qty1, wgt1, un2, qty2, wgt2) values (5, 'Печенье овсяное 400г', '2001', 4, 1, 3, 20, 8.4, null, null, null);
insert into prod (id, name, code, group_id, un, un1, qty1, wgt1, un2, qty2, wgt2) values (6, 'Конфеты шоколадные, кг', '2002', 4, 4, 3, 5, 5.2, null, null, null);

-- price_type 0: by the customer's price id, 1: from a quantity, 2: by price category
insert into prod_price values (1, 1, 0, 'A', 32.50, 31.00, 1);
insert into prod_price values (2, 1, 0, 'B', 31.00, 29.50, 1);
insert into prod_price values (3, 2, 0, 'A', 35.00, 33.40, 1);
insert into prod_price values (4, 2, 0, 'B', 33.50, 32.00, 1);
insert into prod_price values (5, 3, 0, 'A', 14.20, 13.50, 1);
insert into prod_price values (6, 3, 0, 'B', 13.80, 13.10, 1);
insert into prod_price values (7, 4, 0, 'A', 24.00, 22.80, 0);
insert into prod_price values (8, 4, 0, 'B', 23.00, 21.90, 0);
insert into prod_price values (9, 5, 0, 'A', 28.90, 27.50, 1);
insert into prod_price values (10, 5, 0, 'B', 27.90, 26.50, 1);
insert into prod_price values (11, 6, 0, 'A', 180.00, 171.00, 1);
insert into prod_price values (12, 6, 0, 'B', 172.00, 164.00, 1);
insert into prod_price values (13, 1, 1, '1', 33.00, 31.50, 1);
insert into prod_price values (14, 1, 1, '24', 31.50, 30.00, 1);
insert into prod_price values (15, 3, 1, '1', 14.50, 13.80, 1);
insert into prod_price values (16, 3, 1, '36', 13.50, 12.90, 1);
insert into prod_price values (17, 1, 2, '1', 34.00, 32.40, 1);
insert into prod_price values (18, 1, 2, '2', 30.50, 29.00, 1);
insert into prod_price values (19, 2, 2, '1', 36.50, 34.80, 1);
insert into prod_price values (20, 2, 2, '2', 33.00, 31.40, 1);
insert into prod_price values (21, 3, 2, '1', 15.00, 14.30, 1);
insert into prod_price values (22, 3, 2, '2', 13.40, 12.80, 1);
insert into prod_price values (23, 4, 2, '1', 25.00, 23.80, 0);
insert into prod_price values (24, 4, 2, '2', 22.50, 21.40, 0);
insert into prod_price values (25, 5, 2, '1', 30.00, 28.60, 1);
insert into prod_price values (26, 5, 2, '2', 27.50, 26.20, 1);
insert into prod_price values (27, 6, 2, '1', 185.00, 176.00, 1);
insert into prod_price values (28, 6, 2, '2', 170.00, 162.00, 1);

insert into prod_rest values (1, 10, 1, 240);
insert into prod_rest values (2, 10, 2, 120);
insert into prod_rest values (3, 10, 3, 540);
insert into prod_rest values (4, 10, 4, 80);
insert into prod_rest values (5, 10, 5, 300);
insert into prod_rest values (6, 10, 6, 45.5);
insert into prod_rest values (7, 11, 1, 60);
insert into prod_rest values (8, 11, 3, 216);
insert into prod_rest values (9, 11, 5, 100);
insert into prod_rest values (10, 11, 6, 12);

insert into deb_hd values (1, '2026-11-20 00:00:00', '2026-12-04 00:00:00', 'РН-4512', 1, 100, 4820.50, 1000.00, 1, 0);
insert into deb_hd values (2, '2026-11-27 00:00:00', '2026-12-11 00:00:00', 'РН-4630', 1, 101, 2315.00, 0, 1, 1);
insert into deb_hd values (3, '2026-12-02 00:00:00', '2026-12-16 00:00:00', 'РН-4701', 2, 102, 1290.40, 0, 1, 0);
insert into deb_hd values (4, '2026-12-07 00:00:00', '2026-12-21 00:00:00', 'РН-4788', 1, 103, 3760.00, 760.00, 1, 2);
insert into deb_hd values (5, '2026-12-09 00:00:00', '2026-12-23 00:00:00', 'РН-4802', 2, 104, 980.00, 0, 1, 3);
