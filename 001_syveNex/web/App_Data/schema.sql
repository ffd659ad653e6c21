-- Schema and seed rows of the site's database. The site was written for MS Access; SQLite stands in
-- (see DBUtility/DbHelperSQL.cs), which builds App_Data/site.db from this file when it is missing.

CREATE TABLE jalvator_model (
    modelid INTEGER PRIMARY KEY AUTOINCREMENT,
    model_name TEXT NOT NULL DEFAULT '',
    tablename TEXT NOT NULL DEFAULT '',
    description TEXT NOT NULL DEFAULT ''
);

CREATE TABLE jalvator_category (
    catid INTEGER PRIMARY KEY AUTOINCREMENT,
    parentid INTEGER NOT NULL DEFAULT 0,
    catname TEXT NOT NULL DEFAULT '',
    catdir TEXT NOT NULL DEFAULT '',
    listorder INTEGER NOT NULL DEFAULT 99,
    typeid INTEGER NOT NULL DEFAULT 0,
    description TEXT NOT NULL DEFAULT '',
    image TEXT NOT NULL DEFAULT '',
    child INTEGER NOT NULL DEFAULT 0,
    isSave INTEGER NOT NULL DEFAULT 0,
    setting INTEGER NOT NULL DEFAULT 0,
    categorydir INTEGER NOT NULL DEFAULT 0,
    isWap INTEGER NOT NULL DEFAULT 0,
    module TEXT NOT NULL DEFAULT '',
    url TEXT NOT NULL DEFAULT '',
    url_m TEXT NOT NULL DEFAULT '',
    title TEXT NOT NULL DEFAULT '',
    keywords TEXT NOT NULL DEFAULT '',
    seodescription TEXT NOT NULL DEFAULT '',
    template_list TEXT NOT NULL DEFAULT '',
    template_show TEXT NOT NULL DEFAULT '',
    template_category TEXT NOT NULL DEFAULT '',
    modelid INTEGER NOT NULL DEFAULT 1,
    ishide INTEGER NOT NULL DEFAULT 0
);

CREATE VIEW v_category AS
    SELECT c.*, m.model_name AS model_name
    FROM jalvator_category AS c LEFT JOIN jalvator_model AS m ON c.modelid = m.modelid;

CREATE TABLE jalvator_content (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    catid INTEGER NOT NULL DEFAULT 0,
    title TEXT NOT NULL DEFAULT '',
    content TEXT NOT NULL DEFAULT '',
    addtime TEXT NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE KS_ADClass (
    class_id INTEGER PRIMARY KEY AUTOINCREMENT,
    class_name TEXT NOT NULL DEFAULT '',
    add_time TEXT NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE KS_AD (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    class_id INTEGER NOT NULL DEFAULT 0,
    name TEXT NOT NULL DEFAULT '',
    pic TEXT NOT NULL DEFAULT '',
    url TEXT NOT NULL DEFAULT '',
    content TEXT NOT NULL DEFAULT '',
    sort INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE System_User (
    userid INTEGER PRIMARY KEY AUTOINCREMENT,
    order_company INTEGER NOT NULL DEFAULT 0,
    order_userName TEXT NOT NULL DEFAULT '',
    passwordsha256 TEXT NOT NULL DEFAULT '',
    user_level INTEGER NOT NULL DEFAULT 0
);

-- The system users as the admin pages list and delete them: a copy of System_User that triggers keep.
-- Not a view, since SQLite counts no row deleted through a view, and the handler reports that count.
CREATE TABLE companySys (
    userid INTEGER PRIMARY KEY,
    order_company INTEGER NOT NULL DEFAULT 0,
    order_userName TEXT NOT NULL DEFAULT '',
    passwordsha256 TEXT NOT NULL DEFAULT '',
    user_level INTEGER NOT NULL DEFAULT 0
);

CREATE TRIGGER System_User_insert AFTER INSERT ON System_User
BEGIN
    INSERT INTO companySys VALUES (NEW.userid, NEW.order_company, NEW.order_userName, NEW.passwordsha256, NEW.user_level);
END;

CREATE TRIGGER System_User_update AFTER UPDATE ON System_User
BEGIN
    UPDATE companySys SET order_company = NEW.order_company, order_userName = NEW.order_userName,
        passwordsha256 = NEW.passwordsha256, user_level = NEW.user_level WHERE userid = OLD.userid;
END;

CREATE TRIGGER companySys_delete AFTER DELETE ON companySys
BEGIN
    DELETE FROM System_User WHERE userid = OLD.userid;
END;

CREATE TABLE config (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    title TEXT NOT NULL DEFAULT '',
    keywords TEXT NOT NULL DEFAULT '',
    description TEXT NOT NULL DEFAULT '',
    logo TEXT NOT NULL DEFAULT '',
    tel TEXT NOT NULL DEFAULT '',
    address TEXT NOT NULL DEFAULT '',
    email TEXT NOT NULL DEFAULT '',
    color TEXT NOT NULL DEFAULT '',
    field1 TEXT NOT NULL DEFAULT '', field2 TEXT NOT NULL DEFAULT '', field3 TEXT NOT NULL DEFAULT '',
    field4 TEXT NOT NULL DEFAULT '', field5 TEXT NOT NULL DEFAULT '', field6 TEXT NOT NULL DEFAULT '',
    field7 TEXT NOT NULL DEFAULT '', field8 TEXT NOT NULL DEFAULT '', field9 TEXT NOT NULL DEFAULT '',
    field10 TEXT NOT NULL DEFAULT '', field11 TEXT NOT NULL DEFAULT '', field12 TEXT NOT NULL DEFAULT '',
    field13 TEXT NOT NULL DEFAULT '', field14 TEXT NOT NULL DEFAULT '', field15 TEXT NOT NULL DEFAULT ''
);

CREATE TABLE category (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    parentid INTEGER NOT NULL DEFAULT 0,
    catname TEXT NOT NULL DEFAULT '',
    url TEXT NOT NULL DEFAULT '',
    listorder INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE link (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    title TEXT NOT NULL DEFAULT '',
    url TEXT NOT NULL DEFAULT '',
    image TEXT NOT NULL DEFAULT '',
    listorder INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE content (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    catid INTEGER NOT NULL DEFAULT 0,
    title TEXT NOT NULL DEFAULT '',
    content TEXT NOT NULL DEFAULT '',
    image TEXT NOT NULL DEFAULT ''
);

CREATE TABLE planinfo (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    title TEXT NOT NULL DEFAULT '',
    content TEXT NOT NULL DEFAULT '',
    image TEXT NOT NULL DEFAULT ''
);

CREATE TABLE companyinfo (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    title TEXT NOT NULL DEFAULT '',
    content TEXT NOT NULL DEFAULT '',
    image TEXT NOT NULL DEFAULT ''
);

CREATE TABLE manuinfo (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    title TEXT NOT NULL DEFAULT '',
    content TEXT NOT NULL DEFAULT '',
    image TEXT NOT NULL DEFAULT ''
);

INSERT INTO jalvator_model (modelid, model_name, tablename) VALUES (1, '文章模型', 'jalvator_content');
INSERT INTO jalvator_model (modelid, model_name, tablename) VALUES (2, '产品模型', 'jalvator_content');

INSERT INTO jalvator_category (catid, parentid, catname, catdir, listorder, typeid, modelid) VALUES (1, 0, '关于我们', 'about', 10, 2, 1);
INSERT INTO jalvator_category (catid, parentid, catname, catdir, listorder, typeid, modelid) VALUES (2, 0, '新闻中心', 'news', 9, 0, 1);
INSERT INTO jalvator_category (catid, parentid, catname, catdir, listorder, typeid, modelid) VALUES (3, 2, '公司新闻', 'company-news', 8, 0, 1);
INSERT INTO jalvator_category (catid, parentid, catname, catdir, listorder, typeid, modelid) VALUES (4, 3, '年度报道', 'annual', 7, 0, 1);
INSERT INTO jalvator_category (catid, parentid, catname, catdir, listorder, typeid, modelid, url) VALUES (5, 0, '产品展示', 'products', 6, 0, 2, 'products');
INSERT INTO jalvator_category (catid, parentid, catname, catdir, listorder, typeid, modelid, url) VALUES (6, 0, '合作伙伴', 'partner', 5, 3, 1, 'partner');

INSERT INTO jalvator_content (catid, title, content) VALUES (3, '公司成立', '公司正式成立。');
INSERT INTO jalvator_content (catid, title, content) VALUES (4, '年度总结', '一年回顾。');
INSERT INTO jalvator_content (catid, title, content) VALUES (5, '产品一', '产品介绍。');

INSERT INTO KS_ADClass (class_id, class_name) VALUES (1, '首页横幅');
INSERT INTO KS_AD (class_id, name, pic, url, content, sort) VALUES (1, '横幅一', '/images/banner1.jpg', '/', '首页横幅广告', 1);

INSERT INTO System_User (order_company, order_userName, passwordsha256, user_level) VALUES (1, 'admin', '', 1);

INSERT INTO config (title, keywords, description, color) VALUES ('示例网站', '示例', '示例网站介绍', '#336699');

INSERT INTO category (id, parentid, catname, url, listorder) VALUES (1, 0, '关于我们', '/1/', 10);
INSERT INTO category (id, parentid, catname, url, listorder) VALUES (2, 0, '新闻中心', '/2/', 9);
INSERT INTO category (id, parentid, catname, url, listorder) VALUES (3, 2, '公司新闻', '/3/', 8);
INSERT INTO category (id, parentid, catname, url, listorder) VALUES (4, 3, '年度报道', '/4/', 7);

INSERT INTO link (title, url) VALUES ('示例链接', 'http://link.example/');

INSERT INTO content (catid, title, content) VALUES (3, '公司成立', '公司正式成立。');

INSERT INTO planinfo (title, content) VALUES ('方案一', '方案介绍');
INSERT INTO companyinfo (title, content) VALUES ('公司一', '公司介绍');
INSERT INTO manuinfo (title, content) VALUES ('厂家一', '厂家介绍');
