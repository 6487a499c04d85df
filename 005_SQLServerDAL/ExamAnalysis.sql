-- ExamAnalysis database: schema and seed rows.
-- Run once, into an empty database (the script creates no database and has no USE).
-- The tables are those that the SQL in 005_SQLServerDAL/src/*.cs names, with the columns and
-- types its reads need. Ids that the DAL leaves out of its inserts default to newid().
-- varchar columns hold Chinese text (as do the DAL's own literals such as '上学期'), so the
-- database is meant to have a Chinese collation (for example Chinese_PRC_CI_AS).

CREATE TABLE [tab_academicyear] (
    ayid uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    ayyear int NOT NULL,
    ayname varchar(250) NOT NULL,
    ayterm varchar(50) NOT NULL,
    -- Left out of the insert; a new year is not current (read with GetInt32, listed by iscurrent=0).
    iscurrent int NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [tab_classtype] (
    ctid uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    ctname varchar(250) NOT NULL
)
GO

-- year is the cohort year of the class, matched against an exam's grade.
CREATE TABLE [tab_class] (
    clid uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    clname varchar(250) NOT NULL,
    ctid uniqueidentifier NULL,
    year int NOT NULL,
    major varchar(50) NULL,
    seq int NULL
)
GO

-- subid = '00000000-0000-0000-0000-000000000000' marks the class teacher (班主任) row.
CREATE TABLE [tab_class.subject.teacher] (
    cstid uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    ayid uniqueidentifier NOT NULL,
    clid uniqueidentifier NOT NULL,
    subid uniqueidentifier NOT NULL,
    tcid uniqueidentifier NULL
)
GO

CREATE TABLE [tab_subject] (
    subid uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    subname varchar(250) NOT NULL,
    fullscore decimal(18,2) NULL
)
GO

-- Columns from Entity.TcInfo. The sequence column is tcseq, not seq: ClDAL.GetList joins this
-- table with tab_class and orders by an unqualified "seq", which a second seq column would make
-- ambiguous. status is a plain int in the entity and reads 0 when never set.
CREATE TABLE [tab_teacher] (
    tcid uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    tccode varchar(50) NOT NULL,
    tcname varchar(50) NULL,
    birthday datetime NULL,
    edulevel varchar(50) NULL,
    remark text NULL,
    tcseq int NULL,
    status int NOT NULL DEFAULT (0)
)
GO

-- usercode is a teacher's tccode or a student's stcode. islockedout: 2 = locked, 1 = unlocked.
CREATE TABLE [tab_users] (
    userid varchar(50) NOT NULL PRIMARY KEY,
    usercode varchar(50) NULL,
    password varchar(50) NOT NULL,
    islockedout int NULL,
    createdate datetime NULL,
    lastlogindate datetime NULL
)
GO

-- password is the SHA-1 of the typed password, as 40 upper-case hex digits.
CREATE TABLE [tab_systemadministrator] (
    userid varchar(50) NOT NULL PRIMARY KEY,
    password varchar(50) NOT NULL,
    lastlogintime datetime NULL,
    errorcount int NOT NULL DEFAULT (0)
)
GO

CREATE TABLE [tab_usersinschoolmaster] (
    usercode varchar(50) NOT NULL,
    ayid uniqueidentifier NOT NULL,
    PRIMARY KEY (usercode, ayid)
)
GO

CREATE TABLE [tab_usersinexaminationmaster] (
    usercode varchar(50) NOT NULL,
    ayid uniqueidentifier NOT NULL,
    PRIMARY KEY (usercode, ayid)
)
GO

CREATE TABLE [tab_usersingrademaster] (
    usercode varchar(50) NOT NULL,
    ayid uniqueidentifier NOT NULL,
    grade int NOT NULL,
    PRIMARY KEY (usercode, ayid, grade)
)
GO

CREATE TABLE [tab_usersingradesubjectmaster] (
    usercode varchar(50) NOT NULL,
    ayid uniqueidentifier NOT NULL,
    grade int NOT NULL,
    subid uniqueidentifier NOT NULL,
    PRIMARY KEY (usercode, ayid, grade, subid)
)
GO

-- roletype holds the role's description text (e.g. 校领导).
CREATE TABLE [tab_roles] (
    roleid uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    rolename varchar(50) NULL,
    roletype varchar(50) NULL
)
GO

CREATE TABLE [tab_notice] (
    noticeid uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    title varchar(250) NULL,
    remark text NULL,
    postdate datetime NULL,
    userid varchar(50) NULL
)
GO

-- A log of class moves; the DAL names no id for it.
CREATE TABLE [tab_shiftclassrecord] (
    ayid uniqueidentifier NULL,
    stid uniqueidentifier NULL,
    sourceclid uniqueidentifier NULL,
    destinationclid uniqueidentifier NULL,
    shifttime datetime NULL,
    usercode varchar(50) NULL,
    remark text NULL
)
GO

CREATE TABLE [tab_student] (
    stid uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    stcode varchar(50) NOT NULL,
    stname varchar(50) NOT NULL,
    startyear int NULL,
    grade int NULL,
    clid uniqueidentifier NULL,
    sex varchar(50) NULL,
    birthday datetime NULL,
    tel varchar(50) NULL,
    addr varchar(255) NULL,
    status int NULL,
    remark text NULL,
    seq int NULL
)
GO

-- percentage weights the exam in the term and year totals (score * percentage / 100).
CREATE TABLE [tab_exam] (
    exid uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    exname varchar(50) NOT NULL,
    ayid uniqueidentifier NOT NULL,
    exsdate datetime NULL,
    exedate datetime NULL,
    extype varchar(50) NULL,
    grade int NULL,
    major varchar(50) NULL,
    percentage decimal(18,2) NULL,
    forbiddenstatus int NULL
)
GO

-- No key: the DAL inserts (exid, clid) pairs as given.
CREATE TABLE [tab_exam.class] (
    exid uniqueidentifier NOT NULL,
    clid uniqueidentifier NOT NULL
)
GO

-- status: 0 = taking part, 1 = withdrawn. roomnum, seatnum, examnum stay NULL until numbers are set.
CREATE TABLE [tab_exam.student] (
    exid uniqueidentifier NOT NULL,
    clid uniqueidentifier NULL,
    stid uniqueidentifier NULL,
    status int NOT NULL DEFAULT (0),
    roomnum varchar(50) NULL,
    seatnum varchar(50) NULL,
    examnum varchar(50) NULL
)
GO

-- No key: imports insert stid from a lookup by student code, which is NULL for an unknown code.
-- isabsent: 0 = sat the exam, 1 = absent (score NULL).
CREATE TABLE [tab_exam.score] (
    exid uniqueidentifier NOT NULL,
    clid uniqueidentifier NULL,
    subid uniqueidentifier NOT NULL,
    stid uniqueidentifier NULL,
    score decimal(18,2) NULL,
    isabsent int NULL
)
GO

CREATE TABLE [tab_exam.question.score] (
    exid uniqueidentifier NOT NULL,
    clid uniqueidentifier NULL,
    subid uniqueidentifier NOT NULL,
    stid uniqueidentifier NULL,
    primaryQuestionSeq int NULL,
    subQuestionSeq int NULL,
    score decimal(18,2) NULL
)
GO

-- One row per subject of an exam. status and lastcaltime are set by the score calculation.
CREATE TABLE [tab_exam.subject] (
    exid uniqueidentifier NOT NULL,
    subid uniqueidentifier NOT NULL,
    exname varchar(250) NULL,
    subname varchar(250) NULL,
    fullscore decimal(18,2) NULL,
    inputtype int NULL,
    inputuser int NULL,
    exdate datetime NULL,
    exampaper varchar(250) NULL,
    twowaytable varchar(250) NULL,
    otherfiles varchar(250) NULL,
    conversionrules int NULL,
    excellent decimal(18,2) NULL,
    good decimal(18,2) NULL,
    normal decimal(18,2) NULL,
    poor decimal(18,2) NULL,
    bad decimal(18,2) NULL,
    firstbatchline decimal(18,2) NULL,
    secondbatchline decimal(18,2) NULL,
    threebatchline decimal(18,2) NULL,
    status int NULL,
    lastcaltime datetime NULL,
    PRIMARY KEY (exid, subid)
)
GO

CREATE TABLE [tab_exam.subject.question] (
    exid uniqueidentifier NOT NULL,
    subid uniqueidentifier NOT NULL,
    primaryQuestionSeq int NULL,
    subQuestionSeq int NULL,
    questionType varchar(50) NULL,
    questionScore decimal(18,2) NULL,
    knowledgeBlock varchar(250) NULL,
    knowledgePoint varchar(250) NULL,
    abilityLevel varchar(50) NULL,
    expectRate decimal(18,4) NULL
)
GO

-- One row per member subject; a composite subject is (exid, compositesubname), and its settings
-- and calculation status repeat on each member row.
CREATE TABLE [tab_compositesubject] (
    exid uniqueidentifier NOT NULL,
    exname varchar(250) NULL,
    subid uniqueidentifier NOT NULL,
    subname varchar(250) NULL,
    compositesubname varchar(250) NOT NULL,
    fullscore decimal(18,2) NULL,
    compositefullscore decimal(18,2) NULL,
    conversionrules int NULL,
    excellent decimal(18,2) NULL,
    good decimal(18,2) NULL,
    normal decimal(18,2) NULL,
    poor decimal(18,2) NULL,
    bad decimal(18,2) NULL,
    firstbatchline decimal(18,2) NULL,
    secondbatchline decimal(18,2) NULL,
    threebatchline decimal(18,2) NULL,
    status int NULL,
    lastcaltime datetime NULL
)
GO

-- Score bands. Rows with exid = Guid.Empty are templates copied to each new exam subject;
-- composite-subject bands carry compositesubname and no subid.
CREATE TABLE [tab_scoreinterval] (
    inid uniqueidentifier NOT NULL DEFAULT (newid()) PRIMARY KEY,
    inname varchar(100) NULL,
    insvalue decimal(18,2) NULL,
    inevalue decimal(18,2) NULL,
    fullscore decimal(18,2) NULL,
    intype int NULL,
    seq int NULL,
    exid uniqueidentifier NULL,
    subid uniqueidentifier NULL,
    compositesubname varchar(250) NULL
)
GO

-- Statistics tables below are filled by the cp_* procedures and only read by the DAL.
-- clid = '00000000-0000-0000-0000-000000000000' in the class tables stands for the whole grade.

-- Per-student statistics of one exam subject.
CREATE TABLE [tab_exam.score.extend] (
    exid uniqueidentifier NOT NULL,
    clid uniqueidentifier NOT NULL,
    stid uniqueidentifier NOT NULL,
    subid uniqueidentifier NOT NULL,
    level varchar(50) NULL,
    classdeviation decimal(18,4) NULL,
    classZscore decimal(18,4) NULL,
    classTscore decimal(18,4) NULL,
    classpercentilerank decimal(18,4) NULL,
    classrank int NULL,
    classavgratio decimal(18,4) NULL,
    gradedeviation decimal(18,4) NULL,
    gradeZscore decimal(18,4) NULL,
    gradeTscore decimal(18,4) NULL,
    gradepercentilerank decimal(18,4) NULL,
    graderank int NULL,
    gradeavgratio decimal(18,4) NULL
)
GO

-- Composite-subject score per student; subname is the composite subject's name.
CREATE TABLE [tab_exam.compositescore] (
    exid uniqueidentifier NOT NULL,
    clid uniqueidentifier NOT NULL,
    stid uniqueidentifier NOT NULL,
    subname varchar(250) NOT NULL,
    score decimal(18,2) NULL
)
GO

CREATE TABLE [tab_exam.compositescore.extend] (
    exid uniqueidentifier NOT NULL,
    clid uniqueidentifier NOT NULL,
    stid uniqueidentifier NOT NULL,
    subname varchar(250) NOT NULL,
    level varchar(50) NULL,
    classdeviation decimal(18,4) NULL,
    classZscore decimal(18,4) NULL,
    classTscore decimal(18,4) NULL,
    classpercentilerank decimal(18,4) NULL,
    classrank int NULL,
    classavgratio decimal(18,4) NULL,
    gradedeviation decimal(18,4) NULL,
    gradeZscore decimal(18,4) NULL,
    gradeTscore decimal(18,4) NULL,
    gradepercentilerank decimal(18,4) NULL,
    graderank int NULL,
    gradeavgratio decimal(18,4) NULL
)
GO

-- Per-class (and whole-grade) indicators of one exam subject.
CREATE TABLE [tab_exam.subject.class.basickpi] (
    exid uniqueidentifier NOT NULL,
    clid uniqueidentifier NOT NULL,
    subid uniqueidentifier NOT NULL,
    takeinnum int NULL,
    actualnum int NULL,
    absentnum int NULL,
    avgscore decimal(18,2) NULL,
    maxscore decimal(18,2) NULL,
    minscore decimal(18,2) NULL,
    passrate decimal(18,4) NULL,
    graderank int NULL,
    exceedclassavgrate decimal(18,4) NULL,
    exceedgradeavgrate decimal(18,4) NULL,
    firstbatchnum int NULL,
    secondbatchnum int NULL,
    threebatchnum int NULL,
    s2 decimal(18,4) NULL,
    s decimal(18,4) NULL,
    v decimal(18,4) NULL,
    topavgscore decimal(18,2) NULL,
    bottomavgscore decimal(18,2) NULL,
    excellentnum int NULL,
    excellentrate decimal(18,4) NULL,
    goodnum int NULL,
    goodrate decimal(18,4) NULL,
    normalnum int NULL,
    normalrate decimal(18,4) NULL,
    poornum int NULL,
    poorrate decimal(18,4) NULL,
    badnum int NULL,
    badrate decimal(18,4) NULL,
    [0-25num] int NULL,
    [0-25rate] decimal(18,4) NULL,
    [25-50num] int NULL,
    [25-50rate] decimal(18,4) NULL,
    [50-75num] int NULL,
    [50-75rate] decimal(18,4) NULL,
    [75-100num] int NULL,
    [75-100rate] decimal(18,4) NULL
)
GO

-- Count and share of students per score band (inid -> tab_scoreinterval).
CREATE TABLE [tab_exam.subject.class.inkpi] (
    exid uniqueidentifier NOT NULL,
    clid uniqueidentifier NOT NULL,
    subid uniqueidentifier NOT NULL,
    inid uniqueidentifier NOT NULL,
    num int NULL,
    percentage decimal(18,4) NULL
)
GO

-- subname is the composite subject's name (tab_compositesubject.compositesubname).
CREATE TABLE [tab_exam.compositesubject.class.basickpi] (
    exid uniqueidentifier NOT NULL,
    clid uniqueidentifier NOT NULL,
    subname varchar(250) NOT NULL,
    avgscore decimal(18,2) NULL,
    maxscore decimal(18,2) NULL,
    minscore decimal(18,2) NULL,
    passrate decimal(18,4) NULL,
    graderank int NULL,
    exceedclassavgrate decimal(18,4) NULL,
    exceedgradeavgrate decimal(18,4) NULL,
    firstbatchnum int NULL,
    secondbatchnum int NULL,
    threebatchnum int NULL,
    topavgscore decimal(18,2) NULL,
    bottomavgscore decimal(18,2) NULL,
    excellentnum int NULL,
    excellentrate decimal(18,4) NULL,
    goodnum int NULL,
    goodrate decimal(18,4) NULL,
    normalnum int NULL,
    normalrate decimal(18,4) NULL,
    poornum int NULL,
    poorrate decimal(18,4) NULL,
    badnum int NULL,
    badrate decimal(18,4) NULL,
    [0-25num] int NULL,
    [0-25rate] decimal(18,4) NULL,
    [25-50num] int NULL,
    [25-50rate] decimal(18,4) NULL,
    [50-75num] int NULL,
    [50-75rate] decimal(18,4) NULL,
    [75-100num] int NULL,
    [75-100rate] decimal(18,4) NULL
)
GO

CREATE TABLE [tab_exam.compositesubject.class.inkpi] (
    exid uniqueidentifier NOT NULL,
    clid uniqueidentifier NOT NULL,
    subname varchar(250) NOT NULL,
    inid uniqueidentifier NOT NULL,
    num int NULL,
    percentage decimal(18,4) NULL
)
GO

-- Seed rows: the current academic year, and the system administrator.
-- Login: role 系统管理员 (RoleTypeEnum.SystemAdministrator, 128), user admin, password admin.
-- The password is stored as the login compares it: SHA-1 of "admin", 40 upper-case hex digits.
-- That login reads only tab_systemadministrator; its last-login update on tab_users needs no row.
insert into tab_academicyear (ayyear, ayname, ayterm, iscurrent) values (2026, '2026-2027学年', '上学期', 1)
GO

insert into tab_systemadministrator (userid, password) values ('admin', 'D033E22AE348AEB5660FC2140AEC35850C4DA997')
GO

-- Procedures: see below
