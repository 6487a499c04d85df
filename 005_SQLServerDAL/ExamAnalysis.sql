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

-- The six procedures the DAL calls by name (CommandType.StoredProcedure). Every one reports through
-- @status OUTPUT, and every caller treats 0 as success and any other value as failure.
-- Written in a plain subset of T-SQL (no TRY/CATCH, cursors, WHILE, temp tables, CTEs, EXEC or
-- UPDATE ... FROM), so the statements also run on the SQLite-based stand-in.
--
-- Definitions shared by cp_calculatescore and cp_CalculateCompositeScore:
-- * Counted students: roster rows of the exam ([tab_exam.student]) with status 0 that have a
--   score that is not NULL and isabsent not 1. Absent and withdrawn students get no statistics.
--   If one student has more than one score row for the subject, the highest score is used.
--   A student's class is the roster class ([tab_exam.student].clid), which is what the reports
--   join on.
-- * Mean is the arithmetic mean. Standard deviation is the population standard deviation
--   (stdevp), and variance (方差) is its square.
-- * Deviation (班离差/校离差) = score - mean of the class or of the whole grade.
-- * Z score (标准分) = (score - mean) / population standard deviation. It is 0 (and the T score 50)
--   when the standard deviation is 0. T score = 50 + 10 * Z.
-- * Rank (排名): RANK() over the score, highest first. Tied scores share a rank and the next rank
--   is skipped (300, 300, 290 give 1, 1, 3).
-- * Percentile rank (百分等级), 0-100, higher is better: (B + 0.5 * E) / N * 100. B is the number
--   of scores below the student's, E the number equal to it (the student included), and N the
--   number of counted students in the class or grade. Without ties this is 100 - (100R - 50) / N.
-- * Average ratio (均分比值) = score / mean (NULL when the mean is 0).
-- * Level (等级) uses the absolute score lines of the subject: 优秀 score >= excellent, 良好
--   >= good, 中等 >= normal, 较差 >= poor, 极差 below poor. The bad line is not needed for this.
--   When none of the excellent/good/normal/poor lines is set, the level and the level counts and
--   rates below are NULL.
-- * Class and whole-grade indicators (basickpi). The whole-grade row has
--   clid = '00000000-0000-0000-0000-000000000000'. Class rows are the distinct classes of
--   [tab_exam.class]. Every rate is a percentage from 0 to 100, rounded to 2 decimals, and
--   its denominator is the number of counted students of the row.
--   - 应考 takeinnum: roster rows with status 0. 实考 actualnum: counted students.
--     缺考 absentnum = takeinnum - actualnum, so it includes students with no score entered.
--   - 及格率 passrate: share with score >= 60% of the full score (NULL without a full score).
--   - 年级排名 graderank (class rows only): RANK() of the class mean among the classes of the
--     exam, highest first.
--   - 超班级均分率: share of the row's students whose score is above the row's own mean.
--     超年级均分率: share of the row's students whose score is above the whole-grade mean.
--   - 第一/二/三批有效数: number with score >= the batch line (NULL when the line is not set).
--   - 差异系数 v = standard deviation / mean, as a fraction (NULL when the mean is 0).
--   - 高分组/低分组平均分: mean of the top / bottom 27% of the row's students, the usual
--     top-and-bottom-27% groups. The group size is round(27% of N), at least 1. It is taken by
--     rank, so students tied at the cut-off are all included.
--   - 优秀/良好/中等/较差/极差 人数 and 率: counts of each level (as defined above). The bands do
--     not overlap, so the five counts add up to actualnum.
--   - 0-25/25-50/50-75/75-100 人数 and 比例: score as a share of the full score, in quarters:
--     [0%, 25%), [25%, 50%), [50%, 75%), and [75%, ...] (so a score above the full score counts
--     in the last quarter). NULL without a full score. (The charts name these columns 百分位,
--     DealChart.ashx.cs:230; the quarters are taken over the score, not over the percentile rank.)
-- * Score bands (inkpi): every tab_scoreinterval row of the exam subject (or composite subject),
--   whatever its intype, for every class row and the whole-grade row. A score s is in a band when
--   insvalue <= s < inevalue. s = inevalue also counts when no band of the same set starts at
--   inevalue (the top band includes the full score). percentage is num / actualnum * 100,
--   rounded to 2 decimals.
-- * Recalculating first deletes the earlier figures of the subject. On success the subject's
--   status is set to 1 ("calculated") and lastcaltime to the time of the calculation.

-- =============================================================================================
-- cp_calculatescore: statistics of one exam subject (ExamDAL.CalculateSubjectScore).
-- @status: 0 = calculated; 1 = the exam has no such subject ([tab_exam.subject]); 2 = no counted
-- scores (nothing changed).
-- =============================================================================================
CREATE PROCEDURE cp_calculatescore
    @exid uniqueidentifier,
    @subid uniqueidentifier,
    @status int OUTPUT
AS
BEGIN
    DECLARE @fullscore decimal(18,2);
    DECLARE @excellent decimal(18,2);
    DECLARE @good decimal(18,2);
    DECLARE @normal decimal(18,2);
    DECLARE @poor decimal(18,2);
    DECLARE @firstbatchline decimal(18,2);
    DECLARE @secondbatchline decimal(18,2);
    DECLARE @threebatchline decimal(18,2);
    DECLARE @scorecount int;
    DECLARE @haslevels int;

    SET @status = 0;

    IF NOT EXISTS (SELECT 1 FROM [tab_exam.subject] WHERE exid = @exid AND subid = @subid)
    BEGIN
        SET @status = 1;
        RETURN;
    END;

    SET @scorecount = (SELECT count(*)
                       FROM [tab_exam.student] r
                       INNER JOIN (SELECT stid FROM [tab_exam.score]
                                   WHERE exid = @exid AND subid = @subid AND score IS NOT NULL AND isnull(isabsent, 0) <> 1
                                   GROUP BY stid) sc ON sc.stid = r.stid
                       WHERE r.exid = @exid AND r.status = 0);

    IF @scorecount = 0
    BEGIN
        SET @status = 2;
        RETURN;
    END;

    SET @fullscore = (SELECT fullscore FROM [tab_exam.subject] WHERE exid = @exid AND subid = @subid);
    SET @excellent = (SELECT excellent FROM [tab_exam.subject] WHERE exid = @exid AND subid = @subid);
    SET @good = (SELECT good FROM [tab_exam.subject] WHERE exid = @exid AND subid = @subid);
    SET @normal = (SELECT normal FROM [tab_exam.subject] WHERE exid = @exid AND subid = @subid);
    SET @poor = (SELECT poor FROM [tab_exam.subject] WHERE exid = @exid AND subid = @subid);
    SET @firstbatchline = (SELECT firstbatchline FROM [tab_exam.subject] WHERE exid = @exid AND subid = @subid);
    SET @secondbatchline = (SELECT secondbatchline FROM [tab_exam.subject] WHERE exid = @exid AND subid = @subid);
    SET @threebatchline = (SELECT threebatchline FROM [tab_exam.subject] WHERE exid = @exid AND subid = @subid);

    -- Without any level line the level counts and rates are left NULL.
    SET @haslevels = CASE WHEN @excellent IS NULL AND @good IS NULL AND @normal IS NULL AND @poor IS NULL THEN 0 ELSE 1 END;

    BEGIN TRANSACTION;

    DELETE FROM [tab_exam.subject.class.inkpi] WHERE exid = @exid AND subid = @subid;
    DELETE FROM [tab_exam.subject.class.basickpi] WHERE exid = @exid AND subid = @subid;
    DELETE FROM [tab_exam.score.extend] WHERE exid = @exid AND subid = @subid;

    -- Per-student statistics. In the derived table s (repeated below, as there are no CTEs or
    -- temp tables) each counted student appears once with the roster class and the score.
    INSERT INTO [tab_exam.score.extend] (exid, clid, stid, subid, level,
        classdeviation, classZscore, classTscore, classpercentilerank, classrank, classavgratio,
        gradedeviation, gradeZscore, gradeTscore, gradepercentilerank, graderank, gradeavgratio)
    SELECT @exid, v.clid, v.stid, @subid,
        CASE WHEN @haslevels = 0 THEN NULL
             WHEN v.score >= @excellent THEN '优秀'
             WHEN v.score >= @good THEN '良好'
             WHEN v.score >= @normal THEN '中等'
             WHEN v.score >= @poor THEN '较差'
             ELSE '极差' END,
        round(v.score - c.avgscore, 4),
        CASE WHEN c.sd > 0 THEN round((v.score - c.avgscore) / c.sd, 4) ELSE 0 END,
        CASE WHEN c.sd > 0 THEN round(50 + 10 * (v.score - c.avgscore) / c.sd, 4) ELSE 50 END,
        round((v.classbelow + 0.5 * v.classequal) * 100.0 / v.classnum, 4),
        v.classrank,
        CASE WHEN c.avgscore <> 0 THEN round(v.score * 1.0 / c.avgscore, 4) ELSE NULL END,
        round(v.score - g.avgscore, 4),
        CASE WHEN g.sd > 0 THEN round((v.score - g.avgscore) / g.sd, 4) ELSE 0 END,
        CASE WHEN g.sd > 0 THEN round(50 + 10 * (v.score - g.avgscore) / g.sd, 4) ELSE 50 END,
        round((v.gradebelow + 0.5 * v.gradeequal) * 100.0 / v.gradenum, 4),
        v.graderank,
        CASE WHEN g.avgscore <> 0 THEN round(v.score * 1.0 / g.avgscore, 4) ELSE NULL END
    FROM (SELECT s.clid, s.stid, s.score,
                 RANK() OVER (PARTITION BY s.clid ORDER BY s.score DESC) classrank,
                 RANK() OVER (PARTITION BY s.clid ORDER BY s.score) - 1 classbelow,
                 COUNT(*) OVER (PARTITION BY s.clid, s.score) classequal,
                 COUNT(*) OVER (PARTITION BY s.clid) classnum,
                 RANK() OVER (ORDER BY s.score DESC) graderank,
                 RANK() OVER (ORDER BY s.score) - 1 gradebelow,
                 COUNT(*) OVER (PARTITION BY s.score) gradeequal,
                 COUNT(*) OVER () gradenum
          FROM (SELECT r.clid, r.stid, sc.score
                FROM [tab_exam.student] r
                INNER JOIN (SELECT stid, max(score) score FROM [tab_exam.score]
                            WHERE exid = @exid AND subid = @subid AND score IS NOT NULL AND isnull(isabsent, 0) <> 1
                            GROUP BY stid) sc ON sc.stid = r.stid
                WHERE r.exid = @exid AND r.status = 0) s) v
    INNER JOIN (SELECT s.clid, avg(s.score) avgscore, stdevp(s.score) sd
                FROM (SELECT r.clid, r.stid, sc.score
                      FROM [tab_exam.student] r
                      INNER JOIN (SELECT stid, max(score) score FROM [tab_exam.score]
                                  WHERE exid = @exid AND subid = @subid AND score IS NOT NULL AND isnull(isabsent, 0) <> 1
                                  GROUP BY stid) sc ON sc.stid = r.stid
                      WHERE r.exid = @exid AND r.status = 0) s
                GROUP BY s.clid) c ON c.clid = v.clid
    INNER JOIN (SELECT avg(s.score) avgscore, stdevp(s.score) sd
                FROM (SELECT r.clid, r.stid, sc.score
                      FROM [tab_exam.student] r
                      INNER JOIN (SELECT stid, max(score) score FROM [tab_exam.score]
                                  WHERE exid = @exid AND subid = @subid AND score IS NOT NULL AND isnull(isabsent, 0) <> 1
                                  GROUP BY stid) sc ON sc.stid = r.stid
                      WHERE r.exid = @exid AND r.status = 0) s) g ON 1 = 1;

    -- One row per class of the exam. k: the classes with their roster count; t: the figures of
    -- the counted students of each class (w: one row per counted student with the class mean,
    -- the grade mean, the level written above and the top/bottom ranks in the class).
    INSERT INTO [tab_exam.subject.class.basickpi] (exid, clid, subid, takeinnum, actualnum, absentnum,
        avgscore, maxscore, minscore, passrate, graderank, exceedclassavgrate, exceedgradeavgrate,
        firstbatchnum, secondbatchnum, threebatchnum, s2, s, v, topavgscore, bottomavgscore,
        excellentnum, excellentrate, goodnum, goodrate, normalnum, normalrate, poornum, poorrate,
        badnum, badrate, [0-25num], [0-25rate], [25-50num], [25-50rate], [50-75num], [50-75rate],
        [75-100num], [75-100rate])
    SELECT @exid, k.clid, @subid,
        k.takeinnum,
        isnull(t.actualnum, 0),
        k.takeinnum - isnull(t.actualnum, 0),
        round(t.avgscore, 2),
        t.maxscore,
        t.minscore,
        CASE WHEN @fullscore > 0 THEN round(t.passnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        t.graderank,
        round(t.aboveclassnum * 100.0 / t.actualnum, 2),
        round(t.abovegradenum * 100.0 / t.actualnum, 2),
        CASE WHEN @firstbatchline IS NULL THEN NULL ELSE isnull(t.firstbatchnum, 0) END,
        CASE WHEN @secondbatchline IS NULL THEN NULL ELSE isnull(t.secondbatchnum, 0) END,
        CASE WHEN @threebatchline IS NULL THEN NULL ELSE isnull(t.threebatchnum, 0) END,
        round(t.sd * t.sd, 4),
        round(t.sd, 4),
        CASE WHEN t.avgscore <> 0 THEN round(t.sd / t.avgscore, 4) ELSE NULL END,
        round(t.topavgscore, 2),
        round(t.bottomavgscore, 2),
        CASE WHEN @haslevels = 1 THEN isnull(t.excellentnum, 0) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.excellentnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN isnull(t.goodnum, 0) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.goodnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN isnull(t.normalnum, 0) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.normalnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN isnull(t.poornum, 0) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.poornum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN isnull(t.badnum, 0) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.badnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN isnull(t.q1num, 0) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q1num * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN isnull(t.q2num, 0) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q2num * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN isnull(t.q3num, 0) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q3num * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN isnull(t.q4num, 0) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q4num * 100.0 / t.actualnum, 2) ELSE NULL END
    FROM (SELECT ec.clid,
                 (SELECT count(*) FROM [tab_exam.student] r
                  WHERE r.exid = @exid AND r.clid = ec.clid AND r.status = 0) takeinnum
          FROM [tab_exam.class] ec
          WHERE ec.exid = @exid
          GROUP BY ec.clid) k
    LEFT JOIN (SELECT w.clid,
                      count(*) actualnum,
                      avg(w.score) avgscore,
                      max(w.score) maxscore,
                      min(w.score) minscore,
                      stdevp(w.score) sd,
                      RANK() OVER (ORDER BY avg(w.score) DESC) graderank,
                      sum(CASE WHEN w.score >= @fullscore * 0.6 THEN 1 ELSE 0 END) passnum,
                      sum(CASE WHEN w.score > w.classavg THEN 1 ELSE 0 END) aboveclassnum,
                      sum(CASE WHEN w.score > w.gradeavg THEN 1 ELSE 0 END) abovegradenum,
                      sum(CASE WHEN w.score >= @firstbatchline THEN 1 ELSE 0 END) firstbatchnum,
                      sum(CASE WHEN w.score >= @secondbatchline THEN 1 ELSE 0 END) secondbatchnum,
                      sum(CASE WHEN w.score >= @threebatchline THEN 1 ELSE 0 END) threebatchnum,
                      avg(CASE WHEN w.toprank <= CASE WHEN round(w.groupnum * 0.27, 0) < 1 THEN 1 ELSE round(w.groupnum * 0.27, 0) END
                               THEN w.score ELSE NULL END) topavgscore,
                      avg(CASE WHEN w.bottomrank <= CASE WHEN round(w.groupnum * 0.27, 0) < 1 THEN 1 ELSE round(w.groupnum * 0.27, 0) END
                               THEN w.score ELSE NULL END) bottomavgscore,
                      sum(CASE WHEN w.level = '优秀' THEN 1 ELSE 0 END) excellentnum,
                      sum(CASE WHEN w.level = '良好' THEN 1 ELSE 0 END) goodnum,
                      sum(CASE WHEN w.level = '中等' THEN 1 ELSE 0 END) normalnum,
                      sum(CASE WHEN w.level = '较差' THEN 1 ELSE 0 END) poornum,
                      sum(CASE WHEN w.level = '极差' THEN 1 ELSE 0 END) badnum,
                      sum(CASE WHEN w.score * 100.0 < @fullscore * 25 THEN 1 ELSE 0 END) q1num,
                      sum(CASE WHEN w.score * 100.0 >= @fullscore * 25 AND w.score * 100.0 < @fullscore * 50 THEN 1 ELSE 0 END) q2num,
                      sum(CASE WHEN w.score * 100.0 >= @fullscore * 50 AND w.score * 100.0 < @fullscore * 75 THEN 1 ELSE 0 END) q3num,
                      sum(CASE WHEN w.score * 100.0 >= @fullscore * 75 THEN 1 ELSE 0 END) q4num
               FROM (SELECT s.clid, s.score, e.level, c.avgscore classavg, g.avgscore gradeavg,
                            RANK() OVER (PARTITION BY s.clid ORDER BY s.score DESC) toprank,
                            RANK() OVER (PARTITION BY s.clid ORDER BY s.score) bottomrank,
                            COUNT(*) OVER (PARTITION BY s.clid) groupnum
                     FROM (SELECT r.clid, r.stid, sc.score
                           FROM [tab_exam.student] r
                           INNER JOIN (SELECT stid, max(score) score FROM [tab_exam.score]
                                       WHERE exid = @exid AND subid = @subid AND score IS NOT NULL AND isnull(isabsent, 0) <> 1
                                       GROUP BY stid) sc ON sc.stid = r.stid
                           WHERE r.exid = @exid AND r.status = 0) s
                     INNER JOIN (SELECT r.clid, avg(sc.score) avgscore
                                 FROM [tab_exam.student] r
                                 INNER JOIN (SELECT stid, max(score) score FROM [tab_exam.score]
                                             WHERE exid = @exid AND subid = @subid AND score IS NOT NULL AND isnull(isabsent, 0) <> 1
                                             GROUP BY stid) sc ON sc.stid = r.stid
                                 WHERE r.exid = @exid AND r.status = 0
                                 GROUP BY r.clid) c ON c.clid = s.clid
                     INNER JOIN (SELECT avg(sc.score) avgscore
                                 FROM [tab_exam.student] r
                                 INNER JOIN (SELECT stid, max(score) score FROM [tab_exam.score]
                                             WHERE exid = @exid AND subid = @subid AND score IS NOT NULL AND isnull(isabsent, 0) <> 1
                                             GROUP BY stid) sc ON sc.stid = r.stid
                                 WHERE r.exid = @exid AND r.status = 0) g ON 1 = 1
                     LEFT JOIN [tab_exam.score.extend] e ON e.exid = @exid AND e.subid = @subid AND e.stid = s.stid) w
               GROUP BY w.clid) t ON t.clid = k.clid;

    -- The whole-grade row: every counted student of the exam, whatever the class.
    INSERT INTO [tab_exam.subject.class.basickpi] (exid, clid, subid, takeinnum, actualnum, absentnum,
        avgscore, maxscore, minscore, passrate, graderank, exceedclassavgrate, exceedgradeavgrate,
        firstbatchnum, secondbatchnum, threebatchnum, s2, s, v, topavgscore, bottomavgscore,
        excellentnum, excellentrate, goodnum, goodrate, normalnum, normalrate, poornum, poorrate,
        badnum, badrate, [0-25num], [0-25rate], [25-50num], [25-50rate], [50-75num], [50-75rate],
        [75-100num], [75-100rate])
    SELECT @exid, '00000000-0000-0000-0000-000000000000', @subid,
        (SELECT count(*) FROM [tab_exam.student] r WHERE r.exid = @exid AND r.status = 0),
        t.actualnum,
        (SELECT count(*) FROM [tab_exam.student] r WHERE r.exid = @exid AND r.status = 0) - t.actualnum,
        round(t.avgscore, 2),
        t.maxscore,
        t.minscore,
        CASE WHEN @fullscore > 0 THEN round(t.passnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        NULL,
        round(t.abovegradenum * 100.0 / t.actualnum, 2),
        round(t.abovegradenum * 100.0 / t.actualnum, 2),
        CASE WHEN @firstbatchline IS NULL THEN NULL ELSE t.firstbatchnum END,
        CASE WHEN @secondbatchline IS NULL THEN NULL ELSE t.secondbatchnum END,
        CASE WHEN @threebatchline IS NULL THEN NULL ELSE t.threebatchnum END,
        round(t.sd * t.sd, 4),
        round(t.sd, 4),
        CASE WHEN t.avgscore <> 0 THEN round(t.sd / t.avgscore, 4) ELSE NULL END,
        round(t.topavgscore, 2),
        round(t.bottomavgscore, 2),
        CASE WHEN @haslevels = 1 THEN t.excellentnum ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.excellentnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN t.goodnum ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.goodnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN t.normalnum ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.normalnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN t.poornum ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.poornum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN t.badnum ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.badnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN t.q1num ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q1num * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN t.q2num ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q2num * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN t.q3num ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q3num * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN t.q4num ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q4num * 100.0 / t.actualnum, 2) ELSE NULL END
    FROM (SELECT count(*) actualnum,
                 avg(w.score) avgscore,
                 max(w.score) maxscore,
                 min(w.score) minscore,
                 stdevp(w.score) sd,
                 sum(CASE WHEN w.score >= @fullscore * 0.6 THEN 1 ELSE 0 END) passnum,
                 sum(CASE WHEN w.score > w.gradeavg THEN 1 ELSE 0 END) abovegradenum,
                 sum(CASE WHEN w.score >= @firstbatchline THEN 1 ELSE 0 END) firstbatchnum,
                 sum(CASE WHEN w.score >= @secondbatchline THEN 1 ELSE 0 END) secondbatchnum,
                 sum(CASE WHEN w.score >= @threebatchline THEN 1 ELSE 0 END) threebatchnum,
                 avg(CASE WHEN w.toprank <= CASE WHEN round(w.groupnum * 0.27, 0) < 1 THEN 1 ELSE round(w.groupnum * 0.27, 0) END
                          THEN w.score ELSE NULL END) topavgscore,
                 avg(CASE WHEN w.bottomrank <= CASE WHEN round(w.groupnum * 0.27, 0) < 1 THEN 1 ELSE round(w.groupnum * 0.27, 0) END
                          THEN w.score ELSE NULL END) bottomavgscore,
                 sum(CASE WHEN w.level = '优秀' THEN 1 ELSE 0 END) excellentnum,
                 sum(CASE WHEN w.level = '良好' THEN 1 ELSE 0 END) goodnum,
                 sum(CASE WHEN w.level = '中等' THEN 1 ELSE 0 END) normalnum,
                 sum(CASE WHEN w.level = '较差' THEN 1 ELSE 0 END) poornum,
                 sum(CASE WHEN w.level = '极差' THEN 1 ELSE 0 END) badnum,
                 sum(CASE WHEN w.score * 100.0 < @fullscore * 25 THEN 1 ELSE 0 END) q1num,
                 sum(CASE WHEN w.score * 100.0 >= @fullscore * 25 AND w.score * 100.0 < @fullscore * 50 THEN 1 ELSE 0 END) q2num,
                 sum(CASE WHEN w.score * 100.0 >= @fullscore * 50 AND w.score * 100.0 < @fullscore * 75 THEN 1 ELSE 0 END) q3num,
                 sum(CASE WHEN w.score * 100.0 >= @fullscore * 75 THEN 1 ELSE 0 END) q4num
          FROM (SELECT s.score, e.level, g.avgscore gradeavg,
                       RANK() OVER (ORDER BY s.score DESC) toprank,
                       RANK() OVER (ORDER BY s.score) bottomrank,
                       COUNT(*) OVER () groupnum
                FROM (SELECT r.clid, r.stid, sc.score
                      FROM [tab_exam.student] r
                      INNER JOIN (SELECT stid, max(score) score FROM [tab_exam.score]
                                  WHERE exid = @exid AND subid = @subid AND score IS NOT NULL AND isnull(isabsent, 0) <> 1
                                  GROUP BY stid) sc ON sc.stid = r.stid
                      WHERE r.exid = @exid AND r.status = 0) s
                INNER JOIN (SELECT avg(sc.score) avgscore
                            FROM [tab_exam.student] r
                            INNER JOIN (SELECT stid, max(score) score FROM [tab_exam.score]
                                        WHERE exid = @exid AND subid = @subid AND score IS NOT NULL AND isnull(isabsent, 0) <> 1
                                        GROUP BY stid) sc ON sc.stid = r.stid
                            WHERE r.exid = @exid AND r.status = 0) g ON 1 = 1
                LEFT JOIN [tab_exam.score.extend] e ON e.exid = @exid AND e.subid = @subid AND e.stid = s.stid) w) t;

    -- Score bands: one row per basickpi row (each class and the whole grade) and band.
    INSERT INTO [tab_exam.subject.class.inkpi] (exid, clid, subid, inid, num, percentage)
    SELECT @exid, x.clid, @subid, x.inid, x.num,
        CASE WHEN x.actualnum > 0 THEN round(x.num * 100.0 / x.actualnum, 2) ELSE NULL END
    FROM (SELECT b.clid, b.actualnum, i.inid,
                 (SELECT count(*)
                  FROM (SELECT r.clid, r.stid, sc.score
                        FROM [tab_exam.student] r
                        INNER JOIN (SELECT stid, max(score) score FROM [tab_exam.score]
                                    WHERE exid = @exid AND subid = @subid AND score IS NOT NULL AND isnull(isabsent, 0) <> 1
                                    GROUP BY stid) sc ON sc.stid = r.stid
                        WHERE r.exid = @exid AND r.status = 0) s
                  WHERE (s.clid = b.clid OR b.clid = '00000000-0000-0000-0000-000000000000')
                    AND s.score >= i.insvalue
                    AND (s.score < i.inevalue
                         OR (s.score = i.inevalue
                             AND NOT EXISTS (SELECT 1 FROM [tab_scoreinterval] n
                                             WHERE n.exid = @exid AND n.subid = @subid AND n.insvalue = i.inevalue)))) num
          FROM [tab_exam.subject.class.basickpi] b
          INNER JOIN [tab_scoreinterval] i ON i.exid = @exid AND i.subid = @subid
          WHERE b.exid = @exid AND b.subid = @subid) x;

    UPDATE [tab_exam.subject] SET status = 1, lastcaltime = getdate() WHERE exid = @exid AND subid = @subid;

    COMMIT TRANSACTION;

    SET @status = 0;
END
GO

-- =============================================================================================
-- cp_CalculateCompositeScore: composite-subject totals and statistics
-- (ExamDAL.CalculateCompositesubjectScore). A composite subject is (exid, compositesubname) in
-- [tab_compositesubject], with one row per member subject.
-- * Composite score = sum of the student's counted member-subject scores. A member the student
--   missed (absent or not entered) adds 0, as in the app's own ad-hoc totals (ExamDAL
--   GetComplexscoreTableByEcsid). Only status-0 roster students with at least one counted member
--   score get a composite score. Those rows are [tab_exam.compositescore] (its row count is shown
--   as 已登分人数).
-- * The statistics are those of cp_calculatescore, computed over the composite scores. Full score
--   = compositefullscore, or the sum of the members' [tab_exam.subject].fullscore when that is
--   not set. The level and batch lines are the composite's own columns (they repeat on every
--   member row; the largest value is taken). Score bands are the tab_scoreinterval rows with
--   this exid and compositesubname.
-- * The composite basickpi table has no takeinnum/actualnum/absentnum/s2/s/v columns, so those
--   figures are not stored.
-- * On success status = 1 and lastcaltime = now on every member row of the composite.
-- @status: 0 = calculated; 1 = no such composite subject in the exam; 2 = no student has a
-- counted member score (nothing changed).
-- =============================================================================================
CREATE PROCEDURE cp_CalculateCompositeScore
    @exid uniqueidentifier,
    @subname varchar(250),
    @status int OUTPUT
AS
BEGIN
    DECLARE @fullscore decimal(18,2);
    DECLARE @excellent decimal(18,2);
    DECLARE @good decimal(18,2);
    DECLARE @normal decimal(18,2);
    DECLARE @poor decimal(18,2);
    DECLARE @firstbatchline decimal(18,2);
    DECLARE @secondbatchline decimal(18,2);
    DECLARE @threebatchline decimal(18,2);
    DECLARE @scorecount int;
    DECLARE @haslevels int;

    SET @status = 0;

    IF NOT EXISTS (SELECT 1 FROM [tab_compositesubject] WHERE exid = @exid AND compositesubname = @subname)
    BEGIN
        SET @status = 1;
        RETURN;
    END;

    SET @scorecount = (SELECT count(*)
                       FROM [tab_exam.student] r
                       INNER JOIN (SELECT stid FROM [tab_exam.score]
                                   WHERE exid = @exid
                                     AND subid IN (SELECT subid FROM [tab_compositesubject] WHERE exid = @exid AND compositesubname = @subname)
                                     AND score IS NOT NULL AND isnull(isabsent, 0) <> 1
                                   GROUP BY stid) sc ON sc.stid = r.stid
                       WHERE r.exid = @exid AND r.status = 0);

    IF @scorecount = 0
    BEGIN
        SET @status = 2;
        RETURN;
    END;

    SET @fullscore = (SELECT max(compositefullscore) FROM [tab_compositesubject] WHERE exid = @exid AND compositesubname = @subname);
    IF @fullscore IS NULL
    BEGIN
        SET @fullscore = (SELECT sum(fullscore) FROM [tab_exam.subject]
                          WHERE exid = @exid
                            AND subid IN (SELECT subid FROM [tab_compositesubject] WHERE exid = @exid AND compositesubname = @subname));
    END;
    SET @excellent = (SELECT max(excellent) FROM [tab_compositesubject] WHERE exid = @exid AND compositesubname = @subname);
    SET @good = (SELECT max(good) FROM [tab_compositesubject] WHERE exid = @exid AND compositesubname = @subname);
    SET @normal = (SELECT max(normal) FROM [tab_compositesubject] WHERE exid = @exid AND compositesubname = @subname);
    SET @poor = (SELECT max(poor) FROM [tab_compositesubject] WHERE exid = @exid AND compositesubname = @subname);
    SET @firstbatchline = (SELECT max(firstbatchline) FROM [tab_compositesubject] WHERE exid = @exid AND compositesubname = @subname);
    SET @secondbatchline = (SELECT max(secondbatchline) FROM [tab_compositesubject] WHERE exid = @exid AND compositesubname = @subname);
    SET @threebatchline = (SELECT max(threebatchline) FROM [tab_compositesubject] WHERE exid = @exid AND compositesubname = @subname);

    -- Without any level line the level counts and rates are left NULL.
    SET @haslevels = CASE WHEN @excellent IS NULL AND @good IS NULL AND @normal IS NULL AND @poor IS NULL THEN 0 ELSE 1 END;

    BEGIN TRANSACTION;

    DELETE FROM [tab_exam.compositesubject.class.inkpi] WHERE exid = @exid AND subname = @subname;
    DELETE FROM [tab_exam.compositesubject.class.basickpi] WHERE exid = @exid AND subname = @subname;
    DELETE FROM [tab_exam.compositescore.extend] WHERE exid = @exid AND subname = @subname;
    DELETE FROM [tab_exam.compositescore] WHERE exid = @exid AND subname = @subname;

    -- Composite totals. sc: one counted score per student and member subject (the highest if a
    -- score was stored twice); x: their sum per student.
    INSERT INTO [tab_exam.compositescore] (exid, clid, stid, subname, score)
    SELECT @exid, r.clid, r.stid, @subname, x.total
    FROM [tab_exam.student] r
    INNER JOIN (SELECT sc.stid, sum(sc.score) total
                FROM (SELECT stid, subid, max(score) score FROM [tab_exam.score]
                      WHERE exid = @exid
                        AND subid IN (SELECT subid FROM [tab_compositesubject] WHERE exid = @exid AND compositesubname = @subname)
                        AND score IS NOT NULL AND isnull(isabsent, 0) <> 1
                      GROUP BY stid, subid) sc
                GROUP BY sc.stid) x ON x.stid = r.stid
    WHERE r.exid = @exid AND r.status = 0;

    -- Per-student statistics (derived table s: the composite scores just written).
    INSERT INTO [tab_exam.compositescore.extend] (exid, clid, stid, subname, level,
        classdeviation, classZscore, classTscore, classpercentilerank, classrank, classavgratio,
        gradedeviation, gradeZscore, gradeTscore, gradepercentilerank, graderank, gradeavgratio)
    SELECT @exid, v.clid, v.stid, @subname,
        CASE WHEN @haslevels = 0 THEN NULL
             WHEN v.score >= @excellent THEN '优秀'
             WHEN v.score >= @good THEN '良好'
             WHEN v.score >= @normal THEN '中等'
             WHEN v.score >= @poor THEN '较差'
             ELSE '极差' END,
        round(v.score - c.avgscore, 4),
        CASE WHEN c.sd > 0 THEN round((v.score - c.avgscore) / c.sd, 4) ELSE 0 END,
        CASE WHEN c.sd > 0 THEN round(50 + 10 * (v.score - c.avgscore) / c.sd, 4) ELSE 50 END,
        round((v.classbelow + 0.5 * v.classequal) * 100.0 / v.classnum, 4),
        v.classrank,
        CASE WHEN c.avgscore <> 0 THEN round(v.score * 1.0 / c.avgscore, 4) ELSE NULL END,
        round(v.score - g.avgscore, 4),
        CASE WHEN g.sd > 0 THEN round((v.score - g.avgscore) / g.sd, 4) ELSE 0 END,
        CASE WHEN g.sd > 0 THEN round(50 + 10 * (v.score - g.avgscore) / g.sd, 4) ELSE 50 END,
        round((v.gradebelow + 0.5 * v.gradeequal) * 100.0 / v.gradenum, 4),
        v.graderank,
        CASE WHEN g.avgscore <> 0 THEN round(v.score * 1.0 / g.avgscore, 4) ELSE NULL END
    FROM (SELECT s.clid, s.stid, s.score,
                 RANK() OVER (PARTITION BY s.clid ORDER BY s.score DESC) classrank,
                 RANK() OVER (PARTITION BY s.clid ORDER BY s.score) - 1 classbelow,
                 COUNT(*) OVER (PARTITION BY s.clid, s.score) classequal,
                 COUNT(*) OVER (PARTITION BY s.clid) classnum,
                 RANK() OVER (ORDER BY s.score DESC) graderank,
                 RANK() OVER (ORDER BY s.score) - 1 gradebelow,
                 COUNT(*) OVER (PARTITION BY s.score) gradeequal,
                 COUNT(*) OVER () gradenum
          FROM (SELECT cs.clid, cs.stid, cs.score FROM [tab_exam.compositescore] cs
                WHERE cs.exid = @exid AND cs.subname = @subname) s) v
    INNER JOIN (SELECT cs.clid, avg(cs.score) avgscore, stdevp(cs.score) sd
                FROM [tab_exam.compositescore] cs
                WHERE cs.exid = @exid AND cs.subname = @subname
                GROUP BY cs.clid) c ON c.clid = v.clid
    INNER JOIN (SELECT avg(cs.score) avgscore, stdevp(cs.score) sd
                FROM [tab_exam.compositescore] cs
                WHERE cs.exid = @exid AND cs.subname = @subname) g ON 1 = 1;

    -- One row per class of the exam (k), with the figures of its students (t, from w).
    INSERT INTO [tab_exam.compositesubject.class.basickpi] (exid, clid, subname,
        avgscore, maxscore, minscore, passrate, graderank, exceedclassavgrate, exceedgradeavgrate,
        firstbatchnum, secondbatchnum, threebatchnum, topavgscore, bottomavgscore,
        excellentnum, excellentrate, goodnum, goodrate, normalnum, normalrate, poornum, poorrate,
        badnum, badrate, [0-25num], [0-25rate], [25-50num], [25-50rate], [50-75num], [50-75rate],
        [75-100num], [75-100rate])
    SELECT @exid, k.clid, @subname,
        round(t.avgscore, 2),
        t.maxscore,
        t.minscore,
        CASE WHEN @fullscore > 0 THEN round(t.passnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        t.graderank,
        round(t.aboveclassnum * 100.0 / t.actualnum, 2),
        round(t.abovegradenum * 100.0 / t.actualnum, 2),
        CASE WHEN @firstbatchline IS NULL THEN NULL ELSE isnull(t.firstbatchnum, 0) END,
        CASE WHEN @secondbatchline IS NULL THEN NULL ELSE isnull(t.secondbatchnum, 0) END,
        CASE WHEN @threebatchline IS NULL THEN NULL ELSE isnull(t.threebatchnum, 0) END,
        round(t.topavgscore, 2),
        round(t.bottomavgscore, 2),
        CASE WHEN @haslevels = 1 THEN isnull(t.excellentnum, 0) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.excellentnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN isnull(t.goodnum, 0) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.goodnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN isnull(t.normalnum, 0) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.normalnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN isnull(t.poornum, 0) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.poornum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN isnull(t.badnum, 0) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.badnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN isnull(t.q1num, 0) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q1num * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN isnull(t.q2num, 0) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q2num * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN isnull(t.q3num, 0) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q3num * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN isnull(t.q4num, 0) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q4num * 100.0 / t.actualnum, 2) ELSE NULL END
    FROM (SELECT ec.clid FROM [tab_exam.class] ec WHERE ec.exid = @exid GROUP BY ec.clid) k
    LEFT JOIN (SELECT w.clid,
                      count(*) actualnum,
                      avg(w.score) avgscore,
                      max(w.score) maxscore,
                      min(w.score) minscore,
                      RANK() OVER (ORDER BY avg(w.score) DESC) graderank,
                      sum(CASE WHEN w.score >= @fullscore * 0.6 THEN 1 ELSE 0 END) passnum,
                      sum(CASE WHEN w.score > w.classavg THEN 1 ELSE 0 END) aboveclassnum,
                      sum(CASE WHEN w.score > w.gradeavg THEN 1 ELSE 0 END) abovegradenum,
                      sum(CASE WHEN w.score >= @firstbatchline THEN 1 ELSE 0 END) firstbatchnum,
                      sum(CASE WHEN w.score >= @secondbatchline THEN 1 ELSE 0 END) secondbatchnum,
                      sum(CASE WHEN w.score >= @threebatchline THEN 1 ELSE 0 END) threebatchnum,
                      avg(CASE WHEN w.toprank <= CASE WHEN round(w.groupnum * 0.27, 0) < 1 THEN 1 ELSE round(w.groupnum * 0.27, 0) END
                               THEN w.score ELSE NULL END) topavgscore,
                      avg(CASE WHEN w.bottomrank <= CASE WHEN round(w.groupnum * 0.27, 0) < 1 THEN 1 ELSE round(w.groupnum * 0.27, 0) END
                               THEN w.score ELSE NULL END) bottomavgscore,
                      sum(CASE WHEN w.level = '优秀' THEN 1 ELSE 0 END) excellentnum,
                      sum(CASE WHEN w.level = '良好' THEN 1 ELSE 0 END) goodnum,
                      sum(CASE WHEN w.level = '中等' THEN 1 ELSE 0 END) normalnum,
                      sum(CASE WHEN w.level = '较差' THEN 1 ELSE 0 END) poornum,
                      sum(CASE WHEN w.level = '极差' THEN 1 ELSE 0 END) badnum,
                      sum(CASE WHEN w.score * 100.0 < @fullscore * 25 THEN 1 ELSE 0 END) q1num,
                      sum(CASE WHEN w.score * 100.0 >= @fullscore * 25 AND w.score * 100.0 < @fullscore * 50 THEN 1 ELSE 0 END) q2num,
                      sum(CASE WHEN w.score * 100.0 >= @fullscore * 50 AND w.score * 100.0 < @fullscore * 75 THEN 1 ELSE 0 END) q3num,
                      sum(CASE WHEN w.score * 100.0 >= @fullscore * 75 THEN 1 ELSE 0 END) q4num
               FROM (SELECT s.clid, s.score, e.level, c.avgscore classavg, g.avgscore gradeavg,
                            RANK() OVER (PARTITION BY s.clid ORDER BY s.score DESC) toprank,
                            RANK() OVER (PARTITION BY s.clid ORDER BY s.score) bottomrank,
                            COUNT(*) OVER (PARTITION BY s.clid) groupnum
                     FROM (SELECT cs.clid, cs.stid, cs.score FROM [tab_exam.compositescore] cs
                           WHERE cs.exid = @exid AND cs.subname = @subname) s
                     INNER JOIN (SELECT cs.clid, avg(cs.score) avgscore FROM [tab_exam.compositescore] cs
                                 WHERE cs.exid = @exid AND cs.subname = @subname
                                 GROUP BY cs.clid) c ON c.clid = s.clid
                     INNER JOIN (SELECT avg(cs.score) avgscore FROM [tab_exam.compositescore] cs
                                 WHERE cs.exid = @exid AND cs.subname = @subname) g ON 1 = 1
                     LEFT JOIN [tab_exam.compositescore.extend] e ON e.exid = @exid AND e.subname = @subname AND e.stid = s.stid) w
               GROUP BY w.clid) t ON t.clid = k.clid;

    -- The whole-grade row.
    INSERT INTO [tab_exam.compositesubject.class.basickpi] (exid, clid, subname,
        avgscore, maxscore, minscore, passrate, graderank, exceedclassavgrate, exceedgradeavgrate,
        firstbatchnum, secondbatchnum, threebatchnum, topavgscore, bottomavgscore,
        excellentnum, excellentrate, goodnum, goodrate, normalnum, normalrate, poornum, poorrate,
        badnum, badrate, [0-25num], [0-25rate], [25-50num], [25-50rate], [50-75num], [50-75rate],
        [75-100num], [75-100rate])
    SELECT @exid, '00000000-0000-0000-0000-000000000000', @subname,
        round(t.avgscore, 2),
        t.maxscore,
        t.minscore,
        CASE WHEN @fullscore > 0 THEN round(t.passnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        NULL,
        round(t.abovegradenum * 100.0 / t.actualnum, 2),
        round(t.abovegradenum * 100.0 / t.actualnum, 2),
        CASE WHEN @firstbatchline IS NULL THEN NULL ELSE t.firstbatchnum END,
        CASE WHEN @secondbatchline IS NULL THEN NULL ELSE t.secondbatchnum END,
        CASE WHEN @threebatchline IS NULL THEN NULL ELSE t.threebatchnum END,
        round(t.topavgscore, 2),
        round(t.bottomavgscore, 2),
        CASE WHEN @haslevels = 1 THEN t.excellentnum ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.excellentnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN t.goodnum ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.goodnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN t.normalnum ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.normalnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN t.poornum ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.poornum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN t.badnum ELSE NULL END,
        CASE WHEN @haslevels = 1 THEN round(t.badnum * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN t.q1num ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q1num * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN t.q2num ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q2num * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN t.q3num ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q3num * 100.0 / t.actualnum, 2) ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN t.q4num ELSE NULL END,
        CASE WHEN @fullscore > 0 THEN round(t.q4num * 100.0 / t.actualnum, 2) ELSE NULL END
    FROM (SELECT count(*) actualnum,
                 avg(w.score) avgscore,
                 max(w.score) maxscore,
                 min(w.score) minscore,
                 sum(CASE WHEN w.score >= @fullscore * 0.6 THEN 1 ELSE 0 END) passnum,
                 sum(CASE WHEN w.score > w.gradeavg THEN 1 ELSE 0 END) abovegradenum,
                 sum(CASE WHEN w.score >= @firstbatchline THEN 1 ELSE 0 END) firstbatchnum,
                 sum(CASE WHEN w.score >= @secondbatchline THEN 1 ELSE 0 END) secondbatchnum,
                 sum(CASE WHEN w.score >= @threebatchline THEN 1 ELSE 0 END) threebatchnum,
                 avg(CASE WHEN w.toprank <= CASE WHEN round(w.groupnum * 0.27, 0) < 1 THEN 1 ELSE round(w.groupnum * 0.27, 0) END
                          THEN w.score ELSE NULL END) topavgscore,
                 avg(CASE WHEN w.bottomrank <= CASE WHEN round(w.groupnum * 0.27, 0) < 1 THEN 1 ELSE round(w.groupnum * 0.27, 0) END
                          THEN w.score ELSE NULL END) bottomavgscore,
                 sum(CASE WHEN w.level = '优秀' THEN 1 ELSE 0 END) excellentnum,
                 sum(CASE WHEN w.level = '良好' THEN 1 ELSE 0 END) goodnum,
                 sum(CASE WHEN w.level = '中等' THEN 1 ELSE 0 END) normalnum,
                 sum(CASE WHEN w.level = '较差' THEN 1 ELSE 0 END) poornum,
                 sum(CASE WHEN w.level = '极差' THEN 1 ELSE 0 END) badnum,
                 sum(CASE WHEN w.score * 100.0 < @fullscore * 25 THEN 1 ELSE 0 END) q1num,
                 sum(CASE WHEN w.score * 100.0 >= @fullscore * 25 AND w.score * 100.0 < @fullscore * 50 THEN 1 ELSE 0 END) q2num,
                 sum(CASE WHEN w.score * 100.0 >= @fullscore * 50 AND w.score * 100.0 < @fullscore * 75 THEN 1 ELSE 0 END) q3num,
                 sum(CASE WHEN w.score * 100.0 >= @fullscore * 75 THEN 1 ELSE 0 END) q4num
          FROM (SELECT s.score, e.level, g.avgscore gradeavg,
                       RANK() OVER (ORDER BY s.score DESC) toprank,
                       RANK() OVER (ORDER BY s.score) bottomrank,
                       COUNT(*) OVER () groupnum
                FROM (SELECT cs.stid, cs.score FROM [tab_exam.compositescore] cs
                      WHERE cs.exid = @exid AND cs.subname = @subname) s
                INNER JOIN (SELECT avg(cs.score) avgscore FROM [tab_exam.compositescore] cs
                            WHERE cs.exid = @exid AND cs.subname = @subname) g ON 1 = 1
                LEFT JOIN [tab_exam.compositescore.extend] e ON e.exid = @exid AND e.subname = @subname AND e.stid = s.stid) w) t;

    -- Score bands: one row per basickpi row (each class and the whole grade) and band. The
    -- percentage is over the row's students with a composite score.
    INSERT INTO [tab_exam.compositesubject.class.inkpi] (exid, clid, subname, inid, num, percentage)
    SELECT @exid, x.clid, @subname, x.inid, x.num,
        CASE WHEN x.actualnum > 0 THEN round(x.num * 100.0 / x.actualnum, 2) ELSE NULL END
    FROM (SELECT b.clid, i.inid,
                 (SELECT count(*) FROM [tab_exam.compositescore] cs
                  WHERE cs.exid = @exid AND cs.subname = @subname
                    AND (cs.clid = b.clid OR b.clid = '00000000-0000-0000-0000-000000000000')) actualnum,
                 (SELECT count(*) FROM [tab_exam.compositescore] cs
                  WHERE cs.exid = @exid AND cs.subname = @subname
                    AND (cs.clid = b.clid OR b.clid = '00000000-0000-0000-0000-000000000000')
                    AND cs.score >= i.insvalue
                    AND (cs.score < i.inevalue
                         OR (cs.score = i.inevalue
                             AND NOT EXISTS (SELECT 1 FROM [tab_scoreinterval] n
                                             WHERE n.exid = @exid AND n.compositesubname = @subname AND n.insvalue = i.inevalue)))) num
          FROM [tab_exam.compositesubject.class.basickpi] b
          INNER JOIN [tab_scoreinterval] i ON i.exid = @exid AND i.compositesubname = @subname
          WHERE b.exid = @exid AND b.subname = @subname) x;

    UPDATE [tab_compositesubject] SET status = 1, lastcaltime = getdate() WHERE exid = @exid AND compositesubname = @subname;

    COMMIT TRANSACTION;

    SET @status = 0;
END
GO

-- =============================================================================================
-- cp_deleteexam: deletes one exam and every row that belongs to it (ExamDAL.Delete, one call per
-- exam). The score-band templates (exid = Guid.Empty) are not the exam's and are kept.
-- @status: 0 = deleted; 1 = no such exam (nothing deleted).
-- =============================================================================================
CREATE PROCEDURE cp_deleteexam
    @exid uniqueidentifier,
    @status int OUTPUT
AS
BEGIN
    SET @status = 0;

    IF NOT EXISTS (SELECT 1 FROM [tab_exam] WHERE exid = @exid)
    BEGIN
        SET @status = 1;
        RETURN;
    END;

    BEGIN TRANSACTION;

    DELETE FROM [tab_exam.subject.class.inkpi] WHERE exid = @exid;
    DELETE FROM [tab_exam.subject.class.basickpi] WHERE exid = @exid;
    DELETE FROM [tab_exam.compositesubject.class.inkpi] WHERE exid = @exid;
    DELETE FROM [tab_exam.compositesubject.class.basickpi] WHERE exid = @exid;
    DELETE FROM [tab_exam.score.extend] WHERE exid = @exid;
    DELETE FROM [tab_exam.compositescore.extend] WHERE exid = @exid;
    DELETE FROM [tab_exam.compositescore] WHERE exid = @exid;
    DELETE FROM [tab_exam.question.score] WHERE exid = @exid;
    DELETE FROM [tab_exam.score] WHERE exid = @exid;
    DELETE FROM [tab_exam.subject.question] WHERE exid = @exid;
    DELETE FROM [tab_compositesubject] WHERE exid = @exid;
    DELETE FROM [tab_scoreinterval] WHERE exid = @exid;
    DELETE FROM [tab_exam.subject] WHERE exid = @exid;
    DELETE FROM [tab_exam.student] WHERE exid = @exid;
    DELETE FROM [tab_exam.class] WHERE exid = @exid;
    DELETE FROM [tab_exam] WHERE exid = @exid;

    COMMIT TRANSACTION;

    SET @status = 0;
END
GO

-- =============================================================================================
-- cp_deleteacademicyear: deletes one academic year and the rows kept per year (AyDAL.DeleteAy,
-- one call per year): class-subject teachers (incl. class teachers), the school-master,
-- examination-master, grade-master and grade-subject-master settings, and the class-shift
-- records of that year. Classes, students and accounts are not kept per year and stay.
-- @status: 0 = deleted; 1 = no such year; 2 = it is the current year; 3 = exams still use it
-- (2 and 3 delete nothing; the caller already checks both).
-- =============================================================================================
CREATE PROCEDURE cp_deleteacademicyear
    @ayid uniqueidentifier,
    @status int OUTPUT
AS
BEGIN
    SET @status = 0;

    IF NOT EXISTS (SELECT 1 FROM [tab_academicyear] WHERE ayid = @ayid)
    BEGIN
        SET @status = 1;
        RETURN;
    END;

    IF EXISTS (SELECT 1 FROM [tab_academicyear] WHERE ayid = @ayid AND iscurrent = 1)
    BEGIN
        SET @status = 2;
        RETURN;
    END;

    IF EXISTS (SELECT 1 FROM [tab_exam] WHERE ayid = @ayid)
    BEGIN
        SET @status = 3;
        RETURN;
    END;

    BEGIN TRANSACTION;

    DELETE FROM [tab_class.subject.teacher] WHERE ayid = @ayid;
    DELETE FROM [tab_usersinschoolmaster] WHERE ayid = @ayid;
    DELETE FROM [tab_usersinexaminationmaster] WHERE ayid = @ayid;
    DELETE FROM [tab_usersingrademaster] WHERE ayid = @ayid;
    DELETE FROM [tab_usersingradesubjectmaster] WHERE ayid = @ayid;
    DELETE FROM [tab_shiftclassrecord] WHERE ayid = @ayid;
    DELETE FROM [tab_academicyear] WHERE ayid = @ayid;

    COMMIT TRANSACTION;

    SET @status = 0;
END
GO

-- =============================================================================================
-- cp_upgradeacademicyear: copies what is kept per academic year from the reference year into the
-- current year (iscurrent = 1): the class-subject teachers (incl. class teachers, subid =
-- Guid.Empty) and the tab_usersin* role settings. Classes and grades are cohort years
-- (tab_class.year, grade), so the rows are copied unchanged and follow their cohort. Settings the
-- current year already has are kept: a row is copied only when the current year has no row for
-- the same class and subject (teachers) or the same key (role settings).
-- @status: 0 = copied; 1 = there is not exactly one current year; 2 = the reference is the
-- current year (the code UpgradeAy uses for the same case); 3 = no such reference year.
-- =============================================================================================
CREATE PROCEDURE cp_upgradeacademicyear
    @referenceAyid uniqueidentifier,
    @status int OUTPUT
AS
BEGIN
    DECLARE @currentAyid uniqueidentifier;

    SET @status = 0;

    IF (SELECT count(*) FROM [tab_academicyear] WHERE iscurrent = 1) <> 1
    BEGIN
        SET @status = 1;
        RETURN;
    END;

    SET @currentAyid = (SELECT ayid FROM [tab_academicyear] WHERE iscurrent = 1);

    IF @currentAyid = @referenceAyid
    BEGIN
        SET @status = 2;
        RETURN;
    END;

    IF NOT EXISTS (SELECT 1 FROM [tab_academicyear] WHERE ayid = @referenceAyid)
    BEGIN
        SET @status = 3;
        RETURN;
    END;

    BEGIN TRANSACTION;

    INSERT INTO [tab_class.subject.teacher] (ayid, clid, subid, tcid)
    SELECT @currentAyid, r.clid, r.subid, r.tcid
    FROM [tab_class.subject.teacher] r
    WHERE r.ayid = @referenceAyid
      AND NOT EXISTS (SELECT 1 FROM [tab_class.subject.teacher] c
                      WHERE c.ayid = @currentAyid AND c.clid = r.clid AND c.subid = r.subid);

    INSERT INTO [tab_usersinschoolmaster] (usercode, ayid)
    SELECT r.usercode, @currentAyid
    FROM [tab_usersinschoolmaster] r
    WHERE r.ayid = @referenceAyid
      AND NOT EXISTS (SELECT 1 FROM [tab_usersinschoolmaster] c
                      WHERE c.ayid = @currentAyid AND c.usercode = r.usercode);

    INSERT INTO [tab_usersinexaminationmaster] (usercode, ayid)
    SELECT r.usercode, @currentAyid
    FROM [tab_usersinexaminationmaster] r
    WHERE r.ayid = @referenceAyid
      AND NOT EXISTS (SELECT 1 FROM [tab_usersinexaminationmaster] c
                      WHERE c.ayid = @currentAyid AND c.usercode = r.usercode);

    INSERT INTO [tab_usersingrademaster] (usercode, ayid, grade)
    SELECT r.usercode, @currentAyid, r.grade
    FROM [tab_usersingrademaster] r
    WHERE r.ayid = @referenceAyid
      AND NOT EXISTS (SELECT 1 FROM [tab_usersingrademaster] c
                      WHERE c.ayid = @currentAyid AND c.usercode = r.usercode AND c.grade = r.grade);

    INSERT INTO [tab_usersingradesubjectmaster] (usercode, ayid, grade, subid)
    SELECT r.usercode, @currentAyid, r.grade, r.subid
    FROM [tab_usersingradesubjectmaster] r
    WHERE r.ayid = @referenceAyid
      AND NOT EXISTS (SELECT 1 FROM [tab_usersingradesubjectmaster] c
                      WHERE c.ayid = @currentAyid AND c.usercode = r.usercode AND c.grade = r.grade AND c.subid = r.subid);

    COMMIT TRANSACTION;

    SET @status = 0;
END
GO

-- =============================================================================================
-- cp_GenerateExamineeNumber: room, seat and examinee numbers for the exam's students
-- (ExamDAL.GenerateExamineeNumber), into [tab_exam.student].roomnum/seatnum/examnum, the columns
-- ImportExamineeNumber also writes.
-- * Students taking part (status 0) are put in order of their score in @subname in the
--   reference exam @refexid, highest first: the score of the subject named @subname
--   (tab_subject.subname), or else the composite score of that name. Students without a
--   reference score follow; ties and the rest are ordered by student code.
-- * The n-th student sits in room (n - 1) / @roomcapacity + 1 (integer division), seat
--   n - (room - 1) * @roomcapacity. roomnum and seatnum are 2-digit text ('01'), and
--   examnum = @prefix + roomnum + seatnum, which is unique within the exam.
-- * Withdrawn students (status 1) have their numbers cleared.
-- @status: 0 = numbers written; 1 = @roomcapacity is not between 1 and 99; 3 = no such exam or
-- no student taking part; 4 = more than 99 rooms would be needed. (2 is the caller's code for
-- an exception.)
-- =============================================================================================
CREATE PROCEDURE cp_GenerateExamineeNumber
    @exid uniqueidentifier,
    @subname varchar(50),
    @roomcapacity int,
    @prefix varchar(50),
    @status int OUTPUT,
    @refexid uniqueidentifier
AS
BEGIN
    DECLARE @stucount int;

    SET @status = 0;

    IF @roomcapacity IS NULL OR @roomcapacity < 1 OR @roomcapacity > 99
    BEGIN
        SET @status = 1;
        RETURN;
    END;

    SET @stucount = (SELECT count(*) FROM [tab_exam.student] WHERE exid = @exid AND status = 0);

    IF @stucount = 0
    BEGIN
        SET @status = 3;
        RETURN;
    END;

    IF (@stucount - 1) / @roomcapacity + 1 > 99
    BEGIN
        SET @status = 4;
        RETURN;
    END;

    IF @prefix IS NULL
    BEGIN
        SET @prefix = '';
    END;

    BEGIN TRANSACTION;

    UPDATE [tab_exam.student] SET roomnum = NULL, seatnum = NULL, examnum = NULL
    WHERE exid = @exid AND status <> 0;

    -- x: one row per student taking part with its room and seat. p gives the reference score
    -- (a: the subject score, b: the composite score), q the position n.
    UPDATE [tab_exam.student]
    SET roomnum = (SELECT substring(cast(100 + x.roomno AS varchar(10)), 2, 2)
                   FROM (SELECT q.stid, (q.seq - 1) / @roomcapacity + 1 roomno,
                                q.seq - ((q.seq - 1) / @roomcapacity) * @roomcapacity seatno
                         FROM (SELECT p.stid,
                                      RANK() OVER (ORDER BY CASE WHEN p.refscore IS NULL THEN 1 ELSE 0 END, p.refscore DESC, p.stcode) seq
                               FROM (SELECT r.stid, st.stcode, isnull(a.score, b.score) refscore
                                     FROM [tab_exam.student] r
                                     LEFT JOIN [tab_student] st ON st.stid = r.stid
                                     LEFT JOIN (SELECT s.stid, max(s.score) score FROM [tab_exam.score] s
                                                WHERE s.exid = @refexid AND s.score IS NOT NULL AND isnull(s.isabsent, 0) <> 1
                                                  AND s.subid IN (SELECT subid FROM [tab_subject] WHERE subname = @subname)
                                                GROUP BY s.stid) a ON a.stid = r.stid
                                     LEFT JOIN (SELECT cs.stid, max(cs.score) score FROM [tab_exam.compositescore] cs
                                                WHERE cs.exid = @refexid AND cs.subname = @subname
                                                GROUP BY cs.stid) b ON b.stid = r.stid
                                     WHERE r.exid = @exid AND r.status = 0) p) q) x
                   WHERE x.stid = [tab_exam.student].stid),
        seatnum = (SELECT substring(cast(100 + x.seatno AS varchar(10)), 2, 2)
                   FROM (SELECT q.stid, (q.seq - 1) / @roomcapacity + 1 roomno,
                                q.seq - ((q.seq - 1) / @roomcapacity) * @roomcapacity seatno
                         FROM (SELECT p.stid,
                                      RANK() OVER (ORDER BY CASE WHEN p.refscore IS NULL THEN 1 ELSE 0 END, p.refscore DESC, p.stcode) seq
                               FROM (SELECT r.stid, st.stcode, isnull(a.score, b.score) refscore
                                     FROM [tab_exam.student] r
                                     LEFT JOIN [tab_student] st ON st.stid = r.stid
                                     LEFT JOIN (SELECT s.stid, max(s.score) score FROM [tab_exam.score] s
                                                WHERE s.exid = @refexid AND s.score IS NOT NULL AND isnull(s.isabsent, 0) <> 1
                                                  AND s.subid IN (SELECT subid FROM [tab_subject] WHERE subname = @subname)
                                                GROUP BY s.stid) a ON a.stid = r.stid
                                     LEFT JOIN (SELECT cs.stid, max(cs.score) score FROM [tab_exam.compositescore] cs
                                                WHERE cs.exid = @refexid AND cs.subname = @subname
                                                GROUP BY cs.stid) b ON b.stid = r.stid
                                     WHERE r.exid = @exid AND r.status = 0) p) q) x
                   WHERE x.stid = [tab_exam.student].stid),
        examnum = (SELECT @prefix + substring(cast(10000 + x.roomno * 100 + x.seatno AS varchar(10)), 2, 4)
                   FROM (SELECT q.stid, (q.seq - 1) / @roomcapacity + 1 roomno,
                                q.seq - ((q.seq - 1) / @roomcapacity) * @roomcapacity seatno
                         FROM (SELECT p.stid,
                                      RANK() OVER (ORDER BY CASE WHEN p.refscore IS NULL THEN 1 ELSE 0 END, p.refscore DESC, p.stcode) seq
                               FROM (SELECT r.stid, st.stcode, isnull(a.score, b.score) refscore
                                     FROM [tab_exam.student] r
                                     LEFT JOIN [tab_student] st ON st.stid = r.stid
                                     LEFT JOIN (SELECT s.stid, max(s.score) score FROM [tab_exam.score] s
                                                WHERE s.exid = @refexid AND s.score IS NOT NULL AND isnull(s.isabsent, 0) <> 1
                                                  AND s.subid IN (SELECT subid FROM [tab_subject] WHERE subname = @subname)
                                                GROUP BY s.stid) a ON a.stid = r.stid
                                     LEFT JOIN (SELECT cs.stid, max(cs.score) score FROM [tab_exam.compositescore] cs
                                                WHERE cs.exid = @refexid AND cs.subname = @subname
                                                GROUP BY cs.stid) b ON b.stid = r.stid
                                     WHERE r.exid = @exid AND r.status = 0) p) q) x
                   WHERE x.stid = [tab_exam.student].stid)
    WHERE exid = @exid AND status = 0;

    COMMIT TRANSACTION;

    SET @status = 0;
END
GO
