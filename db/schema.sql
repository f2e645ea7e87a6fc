create table if not exists contact (contactid serial primary key, fname text, lname text, email text, billingaddress1 text, phone text, city text, county text, zip text);
create table if not exists visit (visitid serial primary key, contactid int references contact, pid text, versionid text, affid text, ipaddress text, customerguid text);
create table if not exists pagevisit (pagevisitid serial primary key, visitid int, pageid int, querystring text, visited timestamp default now());
create table if not exists pixel (pid text, page text, pixelcode text, primary key (pid, page));
create table if not exists errormessage (msgkey text primary key, message text);
create table if not exists cardbin (binid serial primary key, bin text unique, egpcctype text);
create table if not exists promocode (code text primary key, discount numeric);
create table if not exists saleprocessdetail (saleprocessdetailid int primary key, productname text, price numeric);
create table if not exists errorlog (errorlogid serial primary key, page text, visitid int, exception text, message text, logged timestamp default now());
create table if not exists creditcardentry (creditcardentryid serial primary key, visitid int, pageid int, ccnumber text, cctype text, nameoncard text,
    bin text, expmonth text, expyear text, isactive boolean, isgood int, error text, binid int, entered timestamp default now());
create table if not exists orders (orderid serial primary key, visitid int, saleprocessdetailid int, promocode text, productnames text, ordersreferenceid text, amount numeric);
create table if not exists invoicedetail (invoicedetailid serial primary key, orderid int references orders, saleprocessdetailid int, description text, ordersreferenceid text, amount numeric);

insert into errormessage (msgkey, message) values
    ('ValidationCardNumber', 'Please enter a valid card number.'),
    ('ValidationExpDate', 'Please choose an expiration date that has not passed.'),
    ('ValidationCVV2', 'Please enter the 3 or 4 digit CVV2 code.'),
    ('ValidationSessionTimeOut', 'Your session has timed out. Please start again.'),
    ('ValidationDuplicate', 'An order with this email or card has already been placed.'),
    ('ValidationGenaralError', 'An error occurred while processing your order. Please try again.'),
    ('ValidationTryAgain', 'We could not process your card. Please try again.'),
    ('ValidationNoTries', 'We could not process your card. Please contact customer service.')
on conflict do nothing;

insert into saleprocessdetail (saleprocessdetailid, productname, price) values
    (1, 'Raspberry Ketone', 4.95),
    (2, 'TropiCleanse trial', 0)
on conflict do nothing;
