-- Tables, functions and procedures the repositories call, for an empty PostgreSQL database.
-- Functions return lower-case columns named as the view models' properties (m.* is the fair's
-- columns in table order); in the lists and reports a null fair id means every fair.
-- A registration's status is Applied, Selected, Waiting, Not Selected (set by the draw,
-- outside this code) or Cancelled.

CREATE TABLE category (
    categoryid bigserial PRIMARY KEY,
    categorynameen text NOT NULL
);

CREATE TABLE subcategory (
    subcategoryid bigserial PRIMARY KEY,
    categoryid bigint NOT NULL REFERENCES category,
    subcategorynameen text NOT NULL
);

CREATE TABLE mela (
    melaid bigserial PRIMARY KEY,
    melaname text NOT NULL,
    melalocation text,
    registrationstartdate timestamp NOT NULL,
    registrationenddate timestamp NOT NULL,
    melastartdate timestamp NOT NULL,
    melaenddate timestamp NOT NULL,
    publishdate timestamp,
    drawdatetime timestamp,
    totalstall int NOT NULL DEFAULT 0,
    melatime text,
    isdrawdone boolean NOT NULL DEFAULT false,
    isactive boolean NOT NULL DEFAULT true,
    createdate timestamp NOT NULL DEFAULT localtimestamp
);

CREATE TABLE melasubcategory (
    melasubcategoryid bigserial PRIMARY KEY,
    melaid bigint NOT NULL REFERENCES mela,
    subcategoryid bigint NOT NULL REFERENCES subcategory
);

-- attachmenttypeid 1 is a banner, 2 a document.
CREATE TABLE melaattachmentdetail (
    attachmentdetailid bigserial PRIMARY KEY,
    melaid bigint NOT NULL REFERENCES mela,
    attachmenttypeid int NOT NULL,
    attachmentname text,
    attachmentpath text
);

CREATE TABLE shg (
    shgid bigserial PRIMARY KEY,
    shgno text NOT NULL UNIQUE,
    shgname text NOT NULL,
    blockid bigint NOT NULL
);

CREATE TABLE shgmember (
    shgmemberid bigserial PRIMARY KEY,
    shgid bigint NOT NULL REFERENCES shg,
    membername text NOT NULL,
    mobileno bigint
);

CREATE TABLE melaregistrationdetail (
    melaregistrationdetid bigserial PRIMARY KEY,
    melaregistrationno text NOT NULL,
    melaid bigint NOT NULL REFERENCES mela,
    shgid bigint REFERENCES shg,
    shgmemberid bigint REFERENCES shgmember,
    subcategoryid bigint REFERENCES subcategory,
    participantname text,
    participantmono bigint,
    otp bigint,
    userid bigint,
    ipaddress text,
    hostname text,
    status text NOT NULL DEFAULT 'Applied',
    createdate timestamp NOT NULL DEFAULT localtimestamp
);

-- The product images sent with a registration.
CREATE TABLE melaregistrationimage (
    melaregistrationimageid bigserial PRIMARY KEY,
    melaregistrationdetid bigint NOT NULL REFERENCES melaregistrationdetail,
    attachmentname text,
    attachmentpath text
);

-- Active fairs whose publish date has come, one row per attachment.
CREATE FUNCTION getpublishedmeladetails()
RETURNS TABLE (melaid bigint, melaname text, melalocation text, registrationstartdate timestamp,
    registrationenddate timestamp, melastartdate timestamp, melaenddate timestamp, publishdate timestamp,
    drawdatetime timestamp, totalstall int, melatime text, isdrawdone boolean, isactive boolean,
    createdate timestamp, attachmenttypeid int, attachmentname text, attachmentpath text)
LANGUAGE sql STABLE AS $$
    SELECT m.*, a.attachmenttypeid, a.attachmentname, a.attachmentpath
    FROM mela m
    LEFT JOIN melaattachmentdetail a ON a.melaid = m.melaid
    WHERE m.isactive AND m.publishdate <= localtimestamp
    ORDER BY m.melaid, a.attachmentdetailid
$$;

-- One fair, one row per subcategory and attachment; no row when the fair does not exist.
CREATE FUNCTION getmeladetailsbymelaid(in_melaid bigint)
RETURNS TABLE (melaid bigint, melaname text, melalocation text, registrationstartdate timestamp,
    registrationenddate timestamp, melastartdate timestamp, melaenddate timestamp, publishdate timestamp,
    drawdatetime timestamp, totalstall int, melatime text, isdrawdone boolean, isactive boolean,
    createdate timestamp, iseditvisible boolean, totalregistration bigint, categoryid bigint,
    subcategoryid bigint, subcategorynameen text, attachmentdetailid bigint, attachmenttypeid int,
    attachmentname text, attachmentpath text)
LANGUAGE sql STABLE AS $$
    SELECT m.*, NOT m.isdrawdone,
        (SELECT count(*) FROM melaregistrationdetail r WHERE r.melaid = m.melaid AND r.status <> 'Cancelled'),
        s.categoryid, s.subcategoryid, s.subcategorynameen,
        a.attachmentdetailid, a.attachmenttypeid, a.attachmentname, a.attachmentpath
    FROM mela m
    LEFT JOIN melasubcategory ms ON ms.melaid = m.melaid
    LEFT JOIN subcategory s ON s.subcategoryid = ms.subcategoryid
    LEFT JOIN melaattachmentdetail a ON a.melaid = m.melaid
    WHERE m.melaid = in_melaid
    ORDER BY s.subcategoryid, a.attachmentdetailid
$$;

CREATE FUNCTION getshgdetailsbyshgno(in_shgno text, in_blockid bigint)
RETURNS TABLE (shgid bigint, shgno text, shgname text)
LANGUAGE sql STABLE AS $$
    SELECT s.shgid, s.shgno, s.shgname FROM shg s WHERE s.shgno = in_shgno AND s.blockid = in_blockid
$$;

CREATE FUNCTION getshgmemberdetailsbyshgno(in_shgno text)
RETURNS TABLE (shgmemberid bigint, membername text, mobileno bigint)
LANGUAGE sql STABLE AS $$
    SELECT m.shgmemberid, m.membername, m.mobileno
    FROM shgmember m JOIN shg s ON s.shgid = m.shgid
    WHERE s.shgno = in_shgno
    ORDER BY m.shgmemberid
$$;

CREATE FUNCTION getmelaapplicationdetailsbymelaid(in_id bigint)
RETURNS TABLE (melaregistrationdetid bigint, melaregistrationno text, participantname text,
    participantmono bigint, subcategorynameen text, status text)
LANGUAGE sql STABLE AS $$
    SELECT r.melaregistrationdetid, r.melaregistrationno, r.participantname, r.participantmono,
        s.subcategorynameen, r.status
    FROM melaregistrationdetail r LEFT JOIN subcategory s ON s.subcategoryid = r.subcategoryid
    WHERE r.melaid = in_id
    ORDER BY r.melaregistrationdetid
$$;

CREATE FUNCTION getmelaregistrationdetailsbymelaregistrationdetid(in_melaregistrationdetid bigint)
RETURNS TABLE (melaregistrationdetid bigint, melaregistrationno text, melaid bigint, melaname text,
    melalocation text, registrationstartdate timestamp, registrationenddate timestamp,
    melastartdate timestamp, melaenddate timestamp, publishdate timestamp, drawdatetime timestamp,
    totalstall int, melatime text, isdrawdone boolean, isactive boolean, createdate timestamp,
    totalregistration bigint)
LANGUAGE sql STABLE AS $$
    SELECT r.melaregistrationdetid, r.melaregistrationno, m.*,
        (SELECT count(*) FROM melaregistrationdetail t WHERE t.melaid = m.melaid AND t.status <> 'Cancelled')
    FROM melaregistrationdetail r JOIN mela m ON m.melaid = r.melaid
    WHERE r.melaregistrationdetid = in_melaregistrationdetid
$$;

-- The registrations of a fair (every fair when null) that have the given status; the four
-- applicant lists below differ only in the status.
CREATE FUNCTION applicantlist(in_melaid bigint, in_status text)
RETURNS TABLE (melaregistrationdetid bigint, melaregistrationno text, participantname text,
    participantmono bigint, subcategorynameen text)
LANGUAGE sql STABLE AS $$
    SELECT r.melaregistrationdetid, r.melaregistrationno, r.participantname, r.participantmono,
        s.subcategorynameen
    FROM melaregistrationdetail r LEFT JOIN subcategory s ON s.subcategoryid = r.subcategoryid
    WHERE (in_melaid IS NULL OR r.melaid = in_melaid) AND r.status = in_status
    ORDER BY r.melaregistrationdetid
$$;

CREATE FUNCTION getselectedapplicantlist(in_melaid bigint)
RETURNS TABLE (melaregistrationdetid bigint, melaregistrationno text, participantname text,
    participantmono bigint, subcategorynameen text)
LANGUAGE sql STABLE AS $$ SELECT * FROM applicantlist(in_melaid, 'Selected') $$;

CREATE FUNCTION getwaitingapplicantlist(in_melaid bigint)
RETURNS TABLE (melaregistrationdetid bigint, melaregistrationno text, participantname text,
    participantmono bigint, subcategorynameen text)
LANGUAGE sql STABLE AS $$ SELECT * FROM applicantlist(in_melaid, 'Waiting') $$;

CREATE FUNCTION getcancelledapplicantlist(in_melaid bigint)
RETURNS TABLE (melaregistrationdetid bigint, melaregistrationno text, participantname text,
    participantmono bigint, subcategorynameen text)
LANGUAGE sql STABLE AS $$ SELECT * FROM applicantlist(in_melaid, 'Cancelled') $$;

CREATE FUNCTION getnotselectedapplicantlist(in_melaid bigint)
RETURNS TABLE (melaregistrationdetid bigint, melaregistrationno text, participantname text,
    participantmono bigint, subcategorynameen text)
LANGUAGE sql STABLE AS $$ SELECT * FROM applicantlist(in_melaid, 'Not Selected') $$;

-- Active fairs, and the registrations the user entered (every user's when null).
CREATE FUNCTION getdashboarddata(in_userid bigint)
RETURNS TABLE (totalmela bigint, totalregistration bigint, totalselected bigint)
LANGUAGE sql STABLE AS $$
    SELECT (SELECT count(*) FROM mela WHERE isactive), count(*), count(*) FILTER (WHERE r.status = 'Selected')
    FROM melaregistrationdetail r
    WHERE in_userid IS NULL OR r.userid = in_userid
$$;

CREATE FUNCTION rptmelawisedrawresult(in_melaid bigint)
RETURNS TABLE (melaid bigint, melaname text, totalstall int, totalregistration bigint, totalselected bigint,
    totalwaiting bigint, totalnotselected bigint, totalcancelled bigint)
LANGUAGE sql STABLE AS $$
    SELECT m.melaid, m.melaname, m.totalstall, count(r.melaregistrationdetid),
        count(*) FILTER (WHERE r.status = 'Selected'), count(*) FILTER (WHERE r.status = 'Waiting'),
        count(*) FILTER (WHERE r.status = 'Not Selected'), count(*) FILTER (WHERE r.status = 'Cancelled')
    FROM mela m LEFT JOIN melaregistrationdetail r ON r.melaid = m.melaid
    WHERE in_melaid IS NULL OR m.melaid = in_melaid
    GROUP BY m.melaid
    ORDER BY m.melaid
$$;

CREATE FUNCTION rptcategorywisedrawresult(in_melaid bigint)
RETURNS TABLE (melaid bigint, melaname text, categorynameen text, totalregistration bigint,
    totalselected bigint, totalwaiting bigint, totalnotselected bigint, totalcancelled bigint)
LANGUAGE sql STABLE AS $$
    SELECT m.melaid, m.melaname, c.categorynameen, count(r.melaregistrationdetid),
        count(*) FILTER (WHERE r.status = 'Selected'), count(*) FILTER (WHERE r.status = 'Waiting'),
        count(*) FILTER (WHERE r.status = 'Not Selected'), count(*) FILTER (WHERE r.status = 'Cancelled')
    FROM mela m
    JOIN melasubcategory ms ON ms.melaid = m.melaid
    JOIN subcategory s ON s.subcategoryid = ms.subcategoryid
    JOIN category c ON c.categoryid = s.categoryid
    LEFT JOIN melaregistrationdetail r ON r.melaid = m.melaid AND r.subcategoryid = s.subcategoryid
    WHERE in_melaid IS NULL OR m.melaid = in_melaid
    GROUP BY m.melaid, c.categoryid
    ORDER BY m.melaid, c.categoryid
$$;

CREATE FUNCTION rptsubcategorywisedrawresult(in_melaid bigint)
RETURNS TABLE (melaid bigint, melaname text, categorynameen text, subcategorynameen text,
    totalregistration bigint, totalselected bigint, totalwaiting bigint, totalnotselected bigint,
    totalcancelled bigint)
LANGUAGE sql STABLE AS $$
    SELECT m.melaid, m.melaname, c.categorynameen, s.subcategorynameen, count(r.melaregistrationdetid),
        count(*) FILTER (WHERE r.status = 'Selected'), count(*) FILTER (WHERE r.status = 'Waiting'),
        count(*) FILTER (WHERE r.status = 'Not Selected'), count(*) FILTER (WHERE r.status = 'Cancelled')
    FROM mela m
    JOIN melasubcategory ms ON ms.melaid = m.melaid
    JOIN subcategory s ON s.subcategoryid = ms.subcategoryid
    JOIN category c ON c.categoryid = s.categoryid
    LEFT JOIN melaregistrationdetail r ON r.melaid = m.melaid AND r.subcategoryid = s.subcategoryid
    WHERE in_melaid IS NULL OR m.melaid = in_melaid
    GROUP BY m.melaid, c.categoryid, s.subcategoryid
    ORDER BY m.melaid, c.categoryid, s.subcategoryid
$$;

-- Registrations of the fairs whose draw lies in the range; a null bound leaves that side open.
CREATE FUNCTION rptmelaparticipationdetails(in_melaid bigint, in_frommeladrawtime timestamp,
    in_tomeladrawtime timestamp)
RETURNS TABLE (melaid bigint, melaname text, drawdatetime timestamp, melaregistrationno text,
    participantname text, participantmono bigint, subcategorynameen text, status text)
LANGUAGE sql STABLE AS $$
    SELECT m.melaid, m.melaname, m.drawdatetime, r.melaregistrationno, r.participantname,
        r.participantmono, s.subcategorynameen, r.status
    FROM melaregistrationdetail r
    JOIN mela m ON m.melaid = r.melaid
    LEFT JOIN subcategory s ON s.subcategoryid = r.subcategoryid
    WHERE (in_melaid IS NULL OR m.melaid = in_melaid)
        AND (in_frommeladrawtime IS NULL OR m.drawdatetime >= in_frommeladrawtime)
        AND (in_tomeladrawtime IS NULL OR m.drawdatetime <= in_tomeladrawtime)
    ORDER BY m.drawdatetime, r.melaregistrationdetid
$$;

-- Registers a member for a stall, or updates the registration given by id, with its product
-- images (a json array of {AttachmentName, AttachmentPath}). Error code 1: registration is
-- not open; 2: the member already holds a registration for the fair that is not cancelled.
CREATE PROCEDURE addmelaregistrationdetails(in_melaregistrationdetid bigint, in_melaid bigint,
    in_shgid bigint, in_shgmemberid bigint, in_subcategoryid bigint, in_participantname text,
    in_participantmono bigint, in_otp bigint, in_userid bigint, in_ipaddress text, in_hostname text,
    in_dtsubcategoryimgdetails json, INOUT out_id bigint, INOUT out_errorcode bigint, INOUT out_msg text)
LANGUAGE plpgsql AS $$
BEGIN
    out_id := 0;
    IF NOT EXISTS (SELECT 1 FROM mela WHERE melaid = in_melaid
            AND localtimestamp BETWEEN registrationstartdate AND registrationenddate) THEN
        out_errorcode := 1;
        out_msg := 'Registration for this fair is not open.';
        RETURN;
    END IF;
    IF EXISTS (SELECT 1 FROM melaregistrationdetail WHERE melaid = in_melaid AND shgmemberid = in_shgmemberid
            AND status <> 'Cancelled' AND melaregistrationdetid IS DISTINCT FROM in_melaregistrationdetid) THEN
        out_errorcode := 2;
        out_msg := 'This member is already registered for this fair.';
        RETURN;
    END IF;
    IF in_melaregistrationdetid IS NULL THEN
        out_id := nextval(pg_get_serial_sequence('melaregistrationdetail', 'melaregistrationdetid'));
        INSERT INTO melaregistrationdetail (melaregistrationdetid, melaregistrationno, melaid, shgid,
            shgmemberid, subcategoryid, participantname, participantmono, otp, userid, ipaddress, hostname)
        VALUES (out_id, in_melaid || '-' || out_id, in_melaid, in_shgid, in_shgmemberid, in_subcategoryid,
            in_participantname, in_participantmono, in_otp, in_userid, in_ipaddress, in_hostname);
    ELSE
        UPDATE melaregistrationdetail SET shgid = in_shgid, shgmemberid = in_shgmemberid,
            subcategoryid = in_subcategoryid, participantname = in_participantname,
            participantmono = in_participantmono, otp = in_otp, userid = in_userid,
            ipaddress = in_ipaddress, hostname = in_hostname
        WHERE melaregistrationdetid = in_melaregistrationdetid AND melaid = in_melaid
        RETURNING melaregistrationdetid INTO out_id;
        DELETE FROM melaregistrationimage WHERE melaregistrationdetid = out_id;
    END IF;
    INSERT INTO melaregistrationimage (melaregistrationdetid, attachmentname, attachmentpath)
    SELECT out_id, e ->> 'AttachmentName', e ->> 'AttachmentPath'
    FROM json_array_elements(in_dtsubcategoryimgdetails) e;
    out_errorcode := 0;
    out_msg := 'Registration saved.';
END
$$;

-- Checks the security code (the otp kept at registration) of the member's registration for the
-- fair with that mobile number that is not cancelled, and cancels it when in_action is 'cancel'.
-- Error code 1: no such registration; 2: the code differs.
CREATE PROCEDURE checksecuritycodeforvarification(in_securitycode bigint, in_shgmemid bigint,
    in_melaid bigint, in_mobileno bigint, in_action text, INOUT out_id bigint,
    INOUT out_errorcode bigint, INOUT out_msg text)
LANGUAGE plpgsql AS $$
DECLARE
    v_otp bigint;
BEGIN
    SELECT melaregistrationdetid, otp INTO out_id, v_otp FROM melaregistrationdetail
    WHERE shgmemberid = in_shgmemid AND melaid = in_melaid AND participantmono = in_mobileno
        AND status <> 'Cancelled';
    IF NOT FOUND THEN
        out_id := 0;
        out_errorcode := 1;
        out_msg := 'No registration found.';
        RETURN;
    END IF;
    IF v_otp IS DISTINCT FROM in_securitycode THEN
        out_id := 0;
        out_errorcode := 2;
        out_msg := 'The security code does not match.';
        RETURN;
    END IF;
    out_errorcode := 0;
    out_msg := 'The security code is verified.';
    IF in_action = 'cancel' THEN
        UPDATE melaregistrationdetail SET status = 'Cancelled' WHERE melaregistrationdetid = out_id;
        out_msg := 'The registration is cancelled.';
    END IF;
END
$$;
