-- Schema of the vtonepdm database (the tables and columns the site's queries use)
-- and the rows a fresh install needs.

create table vtUser (
  Uid int identity(1,1) primary key,
  loginid nvarchar(50),
  uname nvarchar(100),
  password nvarchar(100),
  roleid int,
  roleName nvarchar(100),
  state bit,
  approverYes bit default 0,
  dept nvarchar(100),
  password_question nvarchar(255),
  password_answer nvarchar(255)
);

create table vtRole (
  roleid int identity(1,1) primary key,
  roleName nvarchar(100),
  sys bit default 0,
  userRoleMgt bit default 0,
  othersMgt bit default 0,
  filemove bit default 0,
  folderMgt bit default 0
);

create table vtTree (
  treeid int identity(1,1) primary key,
  treeName nvarchar(100),
  parentId nvarchar(20),
  folderName nvarchar(100),
  fileAdministrator nvarchar(50),
  ftppath nvarchar(255)
);

create table vtfile (
  id int identity(1,1) primary key,
  fileno nvarchar(50),
  fname nvarchar(255),
  ftype nvarchar(50),
  ffname nvarchar(255),
  version nvarchar(50),
  treeid int,
  treeName nvarchar(100),
  fileState nvarchar(50),
  saveWay nvarchar(20),
  ftppath nvarchar(500),
  fpath nvarchar(500),
  bytes bigint,
  fcontents image,
  loginid nvarchar(50),
  people nvarchar(50),
  sector nvarchar(100),
  keywords nvarchar(500),
  checker nvarchar(1000),
  approver nvarchar(1000),
  sender nvarchar(50),
  lendApprover nvarchar(50),
  updateapprover nvarchar(50),
  delApprover nvarchar(50),
  cdate datetime,
  udate datetime,
  del bit default 0,
  nvarchar1 nvarchar(255),
  nvarchar2 nvarchar(255),
  nvarchar3 nvarchar(255),
  nvarchar4 nvarchar(255),
  nvarchar5 nvarchar(255),
  nvarchar6 nvarchar(255),
  nvarchar7 nvarchar(255),
  nvarchar8 nvarchar(255),
  date1 datetime,
  date2 datetime
);

create table vtfile_power (
  id int identity(1,1) primary key,
  roleid int,
  treeid int,
  reads bit default 0,
  adds bit default 0,
  lends bit default 0,
  download bit default 0,
  prints bit default 0,
  deletes bit default 0,
  editOffice bit default 0,
  attris bit default 0,
  attAdds bit default 0,
  attReads bit default 0,
  attdownload bit default 0,
  attPrints bit default 0,
  attDels bit default 0,
  verAdds bit default 0,
  verReads bit default 0,
  verdownload bit default 0,
  verPrints bit default 0,
  verDels bit default 0,
  relatedAdds bit default 0,
  relatedDels bit default 0,
  mapAdds bit default 0,
  mapDels bit default 0
);

create table fileApp (
  id int identity(1,1) primary key,
  fileno nvarchar(50),
  fname nvarchar(255),
  lenderId nvarchar(50),
  approverId nvarchar(50),
  state nvarchar(50),
  lenderState nvarchar(50),
  returned bit default 0,
  lendReason nvarchar(max),
  leaderReason nvarchar(max),
  from_id int,
  cdate datetime,
  adate datetime
);

create table lentFile (
  id int identity(1,1) primary key,
  fileno nvarchar(50),
  fname nvarchar(255),
  lenderId nvarchar(50),
  approverId nvarchar(50),
  state nvarchar(50),
  leaderReason nvarchar(max),
  downloads bit default 0,
  prints bit default 0,
  del bit default 0,
  from_id int,
  adate datetime,
  edate datetime
);

create table toApproveFile (
  id int identity(1,1) primary key,
  fileno nvarchar(50),
  leaderid nvarchar(50),
  state nvarchar(50),
  leaderword nvarchar(max),
  cdate datetime
);

create table sentfile (
  id int identity(1,1) primary key,
  receiver nvarchar(50),
  reads nvarchar(20) default '未读',
  withDrawal bit default 0,
  edate datetime
);

create table oldVersion (
  id int identity(1,1) primary key,
  fileno nvarchar(50),
  fname nvarchar(255),
  ffname nvarchar(255),
  version nvarchar(50),
  ftype nvarchar(50),
  bytes bigint,
  saveWay nvarchar(20),
  ftppath nvarchar(500),
  fpath nvarchar(500),
  fcontents image,
  people nvarchar(50),
  people2 nvarchar(50),
  memo nvarchar(max),
  cdate datetime,
  udate datetime
);

create table attFile (
  id int identity(1,1) primary key,
  fileno nvarchar(50),
  attfname nvarchar(255),
  attffname nvarchar(255),
  ftype nvarchar(50),
  bytes bigint,
  SaveWay nvarchar(20),
  ftppath nvarchar(500),
  fpath nvarchar(500),
  fcontents image,
  adder nvarchar(50),
  cdate datetime
);

create table related (
  id int identity(1,1) primary key,
  fileno nvarchar(50),
  fname nvarchar(255),
  rfileno nvarchar(50),
  rfname nvarchar(255),
  adder nvarchar(50),
  cdate datetime
);

create table totree (
  id int identity(1,1) primary key,
  fileno nvarchar(50),
  totreeid int
);

create table noRightFile (
  id int identity(1,1) primary key,
  fileno nvarchar(50),
  forbidLoginid nvarchar(50),
  adder nvarchar(50),
  cdate datetime
);

create table pfile (
  id int identity(1,1) primary key,
  fileno nvarchar(50),
  fname nvarchar(255),
  version nvarchar(50),
  ftype nvarchar(50),
  bytes bigint,
  fpath nvarchar(500),
  folderno int,
  cdate datetime
);

create table msg (
  id int identity(1,1) primary key,
  receiverId nvarchar(50),
  senderId nvarchar(50),
  topic nvarchar(255),
  contents nvarchar(max),
  cdate datetime,
  urgent bit default 0,
  attId int,
  reads bit default 0,
  del bit default 0,
  toDo bit default 0
);

create table msgAttachs (
  id int identity(1,1) primary key,
  attname nvarchar(255),
  saveWay nvarchar(20) default 'database',
  fcontents image
);

create table notice (
  id int identity(1,1) primary key,
  theme nvarchar(255),
  person nvarchar(50),
  cdate datetime,
  edate datetime
);

create table emailAddr (
  id int identity(1,1) primary key,
  loginid nvarchar(50),
  email nvarchar(255)
);

create table dataDetails (
  id int identity(1,1) primary key,
  dataname nvarchar(100),
  nameValue nvarchar(255),
  orderid int
);

create table user_adds (
  id int identity(1,1) primary key,
  vtfile_name nvarchar(50),
  show_name nvarchar(100),
  drop_yes bit default 0,
  datadic_name nvarchar(100)
);

create table ftplogin (
  id int identity(1,1) primary key,
  ftplogin nvarchar(50),
  ftppwd nvarchar(50),
  ftppath nvarchar(255),
  ftpdefault bit default 0
);

create table b_data (
  id int identity(1,1) primary key,
  b_path nvarchar(500),
  b_period nvarchar(50),
  b_days int,
  b_auto bit default 0,
  adder nvarchar(50),
  ftp_path nvarchar(500),
  folder_path nvarchar(500)
);

create table vtLog (
  id int identity(1,1) primary key,
  uname nvarchar(100),
  ip nvarchar(50),
  logContent nvarchar(max),
  logObject nvarchar(100),
  logDate datetime
);

insert into vtRole (roleName, sys, userRoleMgt, othersMgt, filemove, folderMgt) values ('db_owner', 1, 1, 1, 1, 1);

-- password: admin
insert into vtUser (loginid, uname, password, roleid, roleName, state, approverYes) values ('admin', '系统管理员', 'Ru6lT791I4g=', 1, 'db_owner', 1, 1);

insert into ftplogin (ftplogin, ftppwd, ftppath, ftpdefault) values ('anonymous', 'anonymous@', 'ftp://127.0.0.1:2121/', 1);
