/*
 * Looks up the positions of one order in an Oracle database, together with the records linked to
 * them, for a report. BuildFLTCOTSData takes a UI row holding ORDER and calls GetVKPOS, which
 * reads the positions with their VAFARBEN values and, row by row, calls GetREMARK to write joined
 * text lines into each row's REMARK column. GetABPOS is not called in this class; it takes one
 * position row from that result and returns purchase, delivery and production lines whose
 * reference fields contain the order number and whose ARTICLE, VAR and FARBE lie in that row's
 * GASTGA chain. The three query methods share orlReadCommand and OracleDB, build SQL by
 * concatenation with single quotes doubled, and catch and log exceptions, returning whatever was
 * merged before a failure.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Text;
using System.Data.OracleClient;
using WPFExcelReport;
using ReflectionStudio.Core;
using ReflectionStudio.Core.Events;

namespace WPFExcelReport
{
    /// <summary>
    /// Uses OracleDB, orlReadCommand and base.Connect2Proxy, none of which is declared in this
    /// class, and keeps no fields of its own, so every query depends on the connection set up
    /// outside it.
    /// </summary>
    public class FLTCOTSData :BaseFunction
    {
        public FLTCOTSData() : base() { }
        /// <summary>
        /// Hands the global parameter dictionary straight to BaseFunction; nothing in this class
        /// reads it directly.
        /// </summary>
        public FLTCOTSData(Dictionary<String, Object> DicGlobalPara) : base(DicGlobalPara) { } 
                
        //VKPOS
        public DataSet GetVKPOS(DataRow dwUI)
        {
            // ds holds the raw query result and dsReturn is what callers get, so an exception
            // before the merge leaves them an empty DataSet rather than null.
            DataSet ds = new DataSet();
            DataSet dsReturn = new DataSet();
            String tabName1 = "VKPOS";
            // ORDER is trimmed and its single quotes are doubled so the text stays inside the SQL
            // literal it is pasted into; an empty ORDER becomes the literal '', which Oracle
            // treats as NULL, so no position matches.
            String orderpart = dwUI["ORDER"].ToString().Trim().Replace("'", "''");

            try
            {
                // Replaces the shared command object, so any command built earlier on it is
                // discarded.
                orlReadCommand = OracleDB.CreateCommand();
                // Joins each position to its VAFARBEN row on mandant, KOLL, ART and FARBE, keeping
                // only mandant '00', VKPSA other than 'AJ' and VKPAUFKRS of two blanks. VKPAUFLFD
                // is converted to a number both for the match and in the output, so leading zeros
                // drop: a stored '001234' matches ORDER '1234' and comes back as 1234, the form
                // GetABPOS and GetREMARK later compare with. Quantity columns are scaled by 0.01,
                // so VKPMENGE1 12345 gives QTY 123.45. REMARK is selected as '' only to create the
                // column that GetREMARK fills, and VAFPVAR gets a trailing space appended.
                orlReadCommand.CommandText = " SELECT A.VKPKDKOMM,TO_NUMBER(A.VKPAUFLFD) AS VKPAUFLFD,A.VKPAUFPOS,A.VKPKUNDNR,A.VKPSACHBE,A.VKPKOLL,"
                                                + "  A.VKPART,A.VKPFARBE,A.VKPMENGE1*0.01 AS QTY,A.VKPZUGET*0.01 AS DNQTY,A.VKPMEEH,"
                                                + "  A.VKPLIEFTERM,A.VKPNEUDAT,'' AS REMARK,B.VAFPART,B.VAFPVAR||' ' AS VAFPVAR,B.VAFFFARBE  "
                                                + "  FROM VKPOS A,VAFARBEN B "
                                                + "  WHERE A.VKPMANDANT = B.VAFMANDANT AND A.VKPKOLL = B.VAFKOLL "
                                                + "  AND A.VKPART = B.VAFART AND A.VKPFARBE = B.VAFFARBE "
                                                + "  AND A.VKPMANDANT = '" + "00" + "' AND A.VKPSA <>'AJ' "
                                                + "  AND A.VKPAUFKRS = '  ' AND to_number(A.VKPAUFLFD) = '" + orderpart + "' "
                                                + "  ORDER BY VKPAUFPOS ";
                // Connect2Proxy returns the rows as a DataSet whose first table holds this
                // SELECT's result.
                ds = base.Connect2Proxy(orlReadCommand);
                // A DataSet without tables skips the renaming and the remark pass, and merging it
                // below adds nothing.
                if (ds.Tables.Count > 0)
                {
                    // Renaming to VKPOS gives callers a fixed table name, and the foreach below
                    // looks the table up by it.
                    ds.Tables[0].TableName = tabName1;
                    // Rows are changed while iterating, which works because only column values are
                    // set and the row collection itself stays the same.
                    foreach (DataRow dwVKPOS in ds.Tables[tabName1].Rows)
                    {
                        // GetREMARK runs its own query and overwrites the shared orlReadCommand,
                        // which works only because this method's query has already returned. It
                        // catches its own errors, so one failed remark leaves that row's REMARK as
                        // it was and the loop carries on.
                        GetREMARK(dwVKPOS);
                    }
                }
                // Merge copies the VKPOS table, remarks already filled in, into the returned set.
                dsReturn.Merge(ds);
            }
            catch (Exception ex)
            {
                // Logs the stack trace and exception and falls through, so the caller gets
                // whatever dsReturn holds, an empty set if the failure came before the merge.
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsReturn;
        }

        //ABPOS
        public DataSet GetABPOS(DataRow dwVKPOS)
        {
            // Same pattern as GetVKPOS: ds is the raw result, dsReturn is returned and stays empty
            // if the query throws.
            DataSet ds = new DataSet();
            DataSet dsReturn = new DataSet();
            String tabName1 = "ABPOS";

            // dwVKPOS must be a row of GetVKPOS's VKPOS table, the query that selects VKPAUFLFD,
            // VAFPART, VAFPVAR and VAFFFARBE together. Its VKPAUFLFD is numeric, so orderpart has
            // no leading zeros, and it is compared below with text pieces of reference fields; a
            // reference piece written '001234' does not equal '1234'.
            String orderpart = dwVKPOS["VKPAUFLFD"].ToString().Trim().Replace("'", "''");
            // VAFPART, VAFPVAR and VAFFFARBE name the starting GASTGA row for the hierarchy walk
            // in each branch; VAFPVAR still carries the trailing space GetVKPOS appended, since
            // only quotes are replaced here.
            String strART = dwVKPOS["VAFPART"].ToString().Replace("'", "''");
            String strVAR = dwVKPOS["VAFPVAR"].ToString().Replace("'", "''");
            String strFARBE = dwVKPOS["VAFFFARBE"].ToString().Replace("'", "''");

            // Scratch values for re-decoding SUPPLIER inside the loop below.
            byte[] byText;
            String str;

            // The query stacks three UNION ALL branches, labelled through DECODE as 'Purchase
            // Order' (EKKOPF/EKPOS), 'Delivery Note' (VVTLIEF/VVLIEF) and the ABKAUFKRS-based
            // order types (ABKOPF/ABPOS). Each branch must list the same 22 columns in the same
            // order with compatible types, 0 filling those a branch lacks; the final ORDER BY
            // ENTERDATE,FLFD,POS resolves against the first branch's aliases, so renaming a column
            // there needs the ORDER BY changed too.
            try
            {
                // Each branch matches orderpart against pieces of its reference fields (EKKKNTRNRL
                // and EKKAKKRED, VVTKDAUFTNR, ABKKDAUFTNR and ABKKDZEICH): the whole trimmed
                // field, the text before the first '-' or '/', everything after the first, second
                // or third '/', and the second or third segment cut at the next '/' or '-'. For
                // 'A/1234-2/X' the second segment cut at '-' is '1234'. When a separator is
                // missing INSTR returns 0: a length of -1 yields NULL and that test fails, while a
                // start of 1 compares the whole field again.
                orlReadCommand = OracleDB.CreateCommand();
                // Each IN subquery yields the starting GASTGA row's GAGART, GAGVAR and GAGFARBE,
                // plus the GAGG values of every row reached by CONNECT BY, which steps from a row
                // to rows whose GAGART, GAGVAR and GAGFARBE equal its GAGG values; so a line
                // counts if its triple is the start or anywhere along that chain, and repeated
                // triples from UNION ALL do not matter to IN. The purchase branch also needs EKPSA
                // 'PO', and RECDATE takes the first eight characters of EKPFILLER14, with '0' when
                // blank, so '12345678xy' gives 12345678.
                orlReadCommand.CommandText = " SELECT TRIM(A.EKKKNTRNRL)||'/'||TRIM(A.EKKAKKRED) AS CO,"
                                                + "  DECODE(A.EKKAUFART,'BE','Purchase Order','unkown') AS ORDERTYP,"
                                                + "  A.EKKLIEFNR AS SUPCODE,C.LSNAME1 AS SUPPLIER,B.EKPAUFKRS AS KRS,B.EKPAUFLFD AS FLFD,"
                                                + "  B.EKPAUFPOS AS POS,B.EKPNEUD AS ENTERDATE,"
                                                + "  B.EKPNEUB AS STAFF,B.EKPART AS ARTICLE,B.EKPVAR AS VAR,B.EKPFARBE AS FARBE,"
                                                + "  EKPMEEH AS UNIT,EKPME1*0.01 AS QTY,0 AS ALLQTY,0 AS BATQTY,EKPME3*0.01 AS REQTY,"
                                                + "  B.EKPWUTERM AS FDATE,B.EKPWVTERM AS EDATE,0 AS ENDDATE,0 AS LASTDATE,"
                                                + "  TO_NUMBER(NVL(TRIM(substr(EKPFILLER14,1,8)),'0')) AS RECDATE"
                                                + "  FROM EKKOPF A,EKPOS B,LIEFDAT C " 
                                                + "  WHERE A.EKKMANDANT = B.EKPMANDANT AND A.EKKAUFKRS = B.EKPAUFKRS"
                                                + "  AND A.EKKAUFLFD = B.EKPAUFLFD AND A.EKKMANDANT = C.LSMANDANT"
                                                + "  AND A.EKKLIEFNR = C.LSLIEFNR " 
                                                + "  AND (TRIM(A.EKKKNTRNRL) ='" + orderpart + "'" 
                                                + "  OR SUBSTR(TRIM(A.EKKKNTRNRL),1,INSTR(TRIM(A.EKKKNTRNRL),'-')-1) ='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.EKKKNTRNRL),1,INSTR(TRIM(A.EKKKNTRNRL),'/')-1) ='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.EKKKNTRNRL),INSTR(TRIM(A.EKKKNTRNRL),'/',1)+1) ='" + orderpart + "'"
                                                + "  OR SUBSTR(SUBSTR(TRIM(A.EKKKNTRNRL),INSTR(TRIM(A.EKKKNTRNRL),'/',1)+1),1,"
                                                + "  INSTR(SUBSTR(TRIM(A.EKKKNTRNRL),INSTR(TRIM(A.EKKKNTRNRL),'/',1)+1),'/',1)-1)='" + orderpart + "'"
                                                + "  OR SUBSTR(SUBSTR(TRIM(A.EKKKNTRNRL),INSTR(TRIM(A.EKKKNTRNRL),'/',1)+1),1,"
                                                + "  INSTR(SUBSTR(TRIM(A.EKKKNTRNRL),INSTR(TRIM(A.EKKKNTRNRL),'/',1)+1),'-',1)-1)='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.EKKKNTRNRL),INSTR(TRIM(A.EKKKNTRNRL),'/',1,2)+1)='" + orderpart + "'"
                                                + "  OR SUBSTR(SUBSTR(TRIM(A.EKKKNTRNRL),INSTR(TRIM(A.EKKKNTRNRL),'/',1,2)+1),1,"
                                                + "  INSTR(SUBSTR(TRIM(A.EKKKNTRNRL),INSTR(TRIM(A.EKKKNTRNRL),'/',1,2)+1),'-',1)-1)"
                                                + "  ='" + orderpart + "'"
                                                + "  OR SUBSTR(SUBSTR(TRIM(A.EKKKNTRNRL),INSTR(TRIM(A.EKKKNTRNRL),'/',1,2)+1),1,"
                                                + "  INSTR(SUBSTR(TRIM(A.EKKKNTRNRL),INSTR(TRIM(A.EKKKNTRNRL),'/',1,2)+1),'/',1)-1)"
                                                + "  ='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.EKKKNTRNRL),INSTR(TRIM(A.EKKKNTRNRL),'/',1,3)+1) ='" + orderpart + "'"
                                                + "  OR TRIM(A.EKKAKKRED) ='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.EKKAKKRED),1,INSTR(TRIM(A.EKKAKKRED),'-')-1) ='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.EKKAKKRED),1,INSTR(TRIM(A.EKKAKKRED),'/')-1) ='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.EKKAKKRED),INSTR(TRIM(A.EKKAKKRED),'/',1)+1) ='" + orderpart + "'"
                                                + "  OR SUBSTR(SUBSTR(TRIM(A.EKKAKKRED),INSTR(TRIM(A.EKKAKKRED),'/',1)+1),1,"
                                                + "  INSTR(SUBSTR(TRIM(A.EKKAKKRED),INSTR(TRIM(A.EKKAKKRED),'/',1)+1),'/',1)-1)"
                                                + "  ='" + orderpart + "'"
                                                + "  OR SUBSTR(SUBSTR(TRIM(A.EKKAKKRED),INSTR(TRIM(A.EKKAKKRED),'/',1)+1),1,"
                                                + "  INSTR(SUBSTR(TRIM(A.EKKAKKRED),INSTR(TRIM(A.EKKAKKRED),'/',1)+1),'-',1)-1)"
                                                + "  ='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.EKKAKKRED),INSTR(TRIM(A.EKKAKKRED),'/',1,2)+1)='" + orderpart + "'"
                                                + "  OR SUBSTR(SUBSTR(TRIM(A.EKKAKKRED),INSTR(TRIM(A.EKKAKKRED),'/',1,2)+1),1,"
                                                + "  INSTR(SUBSTR(TRIM(A.EKKAKKRED),INSTR(TRIM(A.EKKAKKRED),'/',1,2)+1),'-',1)-1)"
                                                + "  ='" + orderpart + "'"
                                                + "  OR SUBSTR(SUBSTR(TRIM(A.EKKAKKRED),INSTR(TRIM(A.EKKAKKRED),'/',1,2)+1),1,"
                                                + "  INSTR(SUBSTR(TRIM(A.EKKAKKRED),INSTR(TRIM(A.EKKAKKRED),'/',1,2)+1),'/',1)-1)"
                                                + "  ='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.EKKAKKRED),INSTR(TRIM(A.EKKAKKRED),'/',1,3)+1) ='" + orderpart + "'"
                                                + "  ) AND B.EKPSA='PO' AND (B.EKPART,B.EKPVAR,B.EKPFARBE) IN" 
                                                + "  (SELECT A.GAGART,A.GAGVAR,A.GAGFARBE FROM GASTGA A"
                                                + "  WHERE A.GAGART = '" + strART + "' AND A.GAGVAR ='" + strVAR + "'"
                                                + "  AND A.GAGFARBE ='" + strFARBE + "'"
                                                + "  UNION ALL"
                                                + "  SELECT A.GAGGART,A.GAGGVAR,A.GAGGFARBE"
                                                + "  FROM GASTGA A CONNECT BY PRIOR A.GAGGART = A.GAGART AND PRIOR A.GAGGVAR = A.GAGVAR"
                                                + "  AND PRIOR A.GAGGFARBE = A.GAGFARBE"
                                                + "  START WITH A.GAGART = '" + strART + "' AND A.GAGVAR ='" + strVAR + "'"
                                                + "  AND A.GAGFARBE ='" + strFARBE + "')"
                                                + "  UNION ALL"
                                                + "  SELECT A.VVTKDAUFTNR AS CO,DECODE(A.VVTAUFTYP,'L','Delivery Note','UNKOWN') AS ORDERTYP,"
                                                + "  B.KDAADRSL AS SUPCODE,B.KDANAME1 AS SUPPLIER,A.VVTAUFKRS AS KRS,"
                                                + "  A.VVTAUFLFD AS FLFD,A.VVTAUFPOS AS POS,C.VVNEUDAT AS ENTERDATE,"
                                                + "  C.VVNEUBEN AS STAFF,A.VVTART AS ARTICLE,A.VVTVAR AS VAR,"
                                                + "  A.VVTFARBE AS FARBE,'KG' AS UNIT,A.VVTKG*0.001 AS QTY,0 AS ALLQTY,"
                                                + "  0 AS BATQTY,A.VVTRUECKKG*0.001 AS REQTY,"
                                                + "  C.VVLIEFDAT AS FDATE,0 AS EDATE,C.VVVERSDAT AS ENDDATE,0 AS LASTDATE,0 AS RECDATE"
                                                + "  FROM VVTLIEF A,KUNDADR B,VVLIEF C " 
                                                + "  WHERE A.VVTMANDANT = C.VVMANDANT AND A.VVTLIEFSCH = C.VVLIEFSCH"
                                                + "  AND A.VVTMANDANT = B.KDAMANDANT "
                                                + "  AND A.VVTKUNDNRL = B.KDAKUNDNR AND A.VVTADRSLL = B.KDAADRSL "
                                                + "  AND (TRIM(A.VVTKDAUFTNR) ='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.VVTKDAUFTNR),1,INSTR(TRIM(A.VVTKDAUFTNR),'-')-1) ='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.VVTKDAUFTNR),1,INSTR(TRIM(A.VVTKDAUFTNR),'/')-1) ='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.VVTKDAUFTNR),INSTR(TRIM(A.VVTKDAUFTNR),'/',1)+1) ='" + orderpart + "'"
                                                + "  OR SUBSTR(SUBSTR(TRIM(A.VVTKDAUFTNR),INSTR(TRIM(A.VVTKDAUFTNR),'/',1)+1),1,"
                                                + "  INSTR(SUBSTR(TRIM(A.VVTKDAUFTNR),INSTR(TRIM(A.VVTKDAUFTNR),'/',1)+1),'/',1)-"
                                                + " 1) ='" + orderpart + "'"
                                                + "  OR SUBSTR(SUBSTR(TRIM(A.VVTKDAUFTNR),INSTR(TRIM(A.VVTKDAUFTNR),'/',1)+1),1,"
                                                + "  INSTR(SUBSTR(TRIM(A.VVTKDAUFTNR),INSTR(TRIM(A.VVTKDAUFTNR),'/',1)+1),'-',1)-1)"
                                                + "  ='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.VVTKDAUFTNR),INSTR(TRIM(A.VVTKDAUFTNR),'/',1,2)+1)='" + orderpart + "'"
                                                + "  OR SUBSTR(SUBSTR(TRIM(A.VVTKDAUFTNR),INSTR(TRIM(A.VVTKDAUFTNR),'/',1,2)+1),1,"
                                                + "  INSTR(SUBSTR(TRIM(A.VVTKDAUFTNR),INSTR(TRIM(A.VVTKDAUFTNR),'/',1,2)+1),'-',1)-1)"
                                                + "  ='" + orderpart + "'"
                                                + "  OR SUBSTR(SUBSTR(TRIM(A.VVTKDAUFTNR),INSTR(TRIM(A.VVTKDAUFTNR),'/',1,2)+1),1,"
                                                + "  INSTR(SUBSTR(TRIM(A.VVTKDAUFTNR),INSTR(TRIM(A.VVTKDAUFTNR),'/',1,2)+1),'/',1)-1)"
                                                + "  ='" + orderpart + "'"
                                                + "  OR SUBSTR(TRIM(A.VVTKDAUFTNR),INSTR(TRIM(A.VVTKDAUFTNR),'/',1,3)+1) ='" + orderpart + "' )"
                                                + " AND (A.VVTART,A.VVTVAR,A.VVTFARBE) IN"
                                                + " (SELECT A.GAGART,A.GAGVAR,A.GAGFARBE FROM GASTGA A"
                                                + " WHERE A.GAGART = '" + strART + "' AND A.GAGVAR ='" + strVAR + "'"
                                                + " AND A.GAGFARBE ='" + strFARBE + "'"
                                                + " UNION ALL"
                                                + " SELECT A.GAGGART,A.GAGGVAR,A.GAGGFARBE"
                                                + " FROM GASTGA A CONNECT BY PRIOR A.GAGGART = A.GAGART AND PRIOR A.GAGGVAR = A.GAGVAR"
                                                + " AND PRIOR A.GAGGFARBE = A.GAGFARBE"
                                                + " START WITH A.GAGART = '" + strART + "' AND A.GAGVAR ='" + strVAR + "'"
                                                + " AND  A.GAGFARBE ='" + strFARBE + "')"
                                                + " UNION ALL"
                                                + " SELECT TRIM(A.ABKKDAUFTNR)||'/'||TRIM(A.ABKKDZEICH) AS CO,"
                                                + " DECODE(A.ABKAUFKRS,'D7','Dyeing Order','SP','Spinning Order',"
                                                + " 'ES','External Spinning','  ','Production Order') AS ORDERTYP,"
                                                + " NVL(TRIM(B.ABPLIEFNR),'Internal Production') AS SUPCODE,"
                                                + " nvl(trim(C.LSNAME1),'Sample Yarn Works') AS SUPPLIER,B.ABPAUFKRS AS KRS,"
                                                + " B.ABPAUFLFD AS FLFD,B.ABPAUFPOS AS POS,B.ABPNEUDAT AS ENTERDATE,"
                                                + " A.ABKARTSB AS STAFF,B.ABPART AS ARTICLE,B.ABPVAR AS VAR,B.ABPFARBE AS FARBE,"
                                                + " 'KG' AS UNIT,B.ABPSOLLMENGE5*0.01 AS QTY,B.ABPZUGKG*0.01 AS ALLQTY,"
                                                + " (D.ABASGESGEW-D.ABARSTSGEW)*0.001 AS BATQTY,"
                                                + " B.ABPEAKG*0.01 AS REQTY,B.ABPSTARTDAT AS FDATE,B.ABPENDDAT AS EDATE,"
                                                + " B.ABPERLDAT AS ENDDATE,E.LASTDATE AS LASTDATE,F.ABFRUECKDAT AS RECDATE"
                                                + " FROM ABKOPF A,ABPOS B,LIEFDAT C,ABAUFM D,"
                                                + " (SELECT ABAAUFKRS,ABAAUFLFD,ABAAUFPOS,MAX(ABANEUDAT) AS LASTDATE "
                                                + " FROM ABAUFM A WHERE A.ABAAPOS>'0001'"
                                                + " GROUP BY ABAAUFKRS,ABAAUFLFD,ABAAUFPOS) E,ABFOLGE F"
                                                + " WHERE A.ABKMANDANT = B.ABPMANDANT AND A.ABKAUFKRS = B.ABPAUFKRS"
                                                + " AND A.ABKAUFLFD = B.ABPAUFLFD AND B.ABPMANDANT = C.LSMANDANT(+)"
                                                + " AND B.ABPLIEFNR = C.LSLIEFNR(+) AND B.ABPMANDANT = D.ABAMANDANT"
                                                + " AND B.ABPAUFKRS = D.ABAAUFKRS AND B.ABPAUFLFD = D.ABAAUFLFD"
                                                + " AND B.ABPAUFPOS = D.ABAAUFPOS AND B.ABPAUFKRS = E.ABAAUFKRS(+)"
                                                + " AND B.ABPAUFLFD = E.ABAAUFLFD(+) AND B.ABPAUFPOS = E.ABAAUFPOS(+)"
                                                + " AND B.ABPMANDANT = F.ABFMANDANT AND B.ABPAUFKRS = F.ABFAUFKRS"
                                                + " AND B.ABPAUFLFD = F.ABFAUFLFD AND B.ABPAUFPOS = F.ABFAUFPOS"
                                                + " AND F.ABFKST = '0122' AND D.ABAAUFTYP = 'V' AND D.ABAAPOS = '0001'"
                                                + " AND (TRIM(A.ABKKDAUFTNR) ='" + orderpart + "'"
                                                + " OR SUBSTR(TRIM(A.ABKKDAUFTNR),1,INSTR(TRIM(A.ABKKDAUFTNR),'-')-1) ='" + orderpart + "'"
                                                + " OR SUBSTR(TRIM(A.ABKKDAUFTNR),1,INSTR(TRIM(A.ABKKDAUFTNR),'/')-1) ='" + orderpart + "'"
                                                + " OR SUBSTR(TRIM(A.ABKKDAUFTNR),INSTR(TRIM(A.ABKKDAUFTNR),'/',1)+1) ='" + orderpart + "'"
                                                + " OR SUBSTR(SUBSTR(TRIM(A.ABKKDAUFTNR),INSTR(TRIM(A.ABKKDAUFTNR),'/',1)+1),1,"
                                                + " INSTR(SUBSTR(TRIM(A.ABKKDAUFTNR),INSTR(TRIM(A.ABKKDAUFTNR),'/',1)+1),'/',1)-1)"
                                                + " ='" + orderpart + "'"
                                                + " OR SUBSTR(SUBSTR(TRIM(A.ABKKDAUFTNR),INSTR(TRIM(A.ABKKDAUFTNR),'/',1)+1),1,"
                                                + " INSTR(SUBSTR(TRIM(A.ABKKDAUFTNR),INSTR(TRIM(A.ABKKDAUFTNR),'/',1)+1),'-',1)-1)"
                                                + " ='" + orderpart + "'"
                                                + " OR SUBSTR(TRIM(A.ABKKDAUFTNR),INSTR(TRIM(A.ABKKDAUFTNR),'/',1,2)+1)='" + orderpart + "'"
                                                + " OR SUBSTR(SUBSTR(TRIM(A.ABKKDAUFTNR),INSTR(TRIM(A.ABKKDAUFTNR),'/',1,2)+1),1,"
                                                + " INSTR(SUBSTR(TRIM(A.ABKKDAUFTNR),INSTR(TRIM(A.ABKKDAUFTNR),'/',1,2)+1),'-',1)-1)"
                                                + " ='" + orderpart + "'"
                                                + " OR SUBSTR(SUBSTR(TRIM(A.ABKKDAUFTNR),INSTR(TRIM(A.ABKKDAUFTNR),'/',1,2)+1),1,"
                                                + " INSTR(SUBSTR(TRIM(A.ABKKDAUFTNR),INSTR(TRIM(A.ABKKDAUFTNR),'/',1,2)+1),'/',1)-1)"
                                                + " ='" + orderpart + "'"
                                                + " OR SUBSTR(TRIM(A.ABKKDAUFTNR),INSTR(TRIM(A.ABKKDAUFTNR),'/',1,3)+1) ='" + orderpart + "'"
                                                + " OR TRIM(A.ABKKDZEICH) ='" + orderpart + "'"
                                                + " OR SUBSTR(TRIM(A.ABKKDZEICH),1,INSTR(TRIM(A.ABKKDZEICH),'-')-1) ='" + orderpart + "'"
                                                + " OR SUBSTR(TRIM(A.ABKKDZEICH),1,INSTR(TRIM(A.ABKKDZEICH),'/')-1) ='" + orderpart + "'"
                                                + " OR SUBSTR(TRIM(A.ABKKDZEICH),INSTR(TRIM(A.ABKKDZEICH),'/',1)+1) ='" + orderpart + "'"
                                                + " OR SUBSTR(SUBSTR(TRIM(A.ABKKDZEICH),INSTR(TRIM(A.ABKKDZEICH),'/',1)+1),1,"
                                                + " INSTR(SUBSTR(TRIM(A.ABKKDZEICH),INSTR(TRIM(A.ABKKDZEICH),'/',1)+1),'/',1)-1)"
                                                + " ='" + orderpart + "'"
                                                + " OR SUBSTR(SUBSTR(TRIM(A.ABKKDZEICH),INSTR(TRIM(A.ABKKDZEICH),'/',1)+1),1,"
                                                + " INSTR(SUBSTR(TRIM(A.ABKKDZEICH),INSTR(TRIM(A.ABKKDZEICH),'/',1)+1),'-',1)-1)"
                                                + " ='" + orderpart + "'"
                                                + " OR SUBSTR(TRIM(A.ABKKDZEICH),INSTR(TRIM(A.ABKKDZEICH),'/',1,2)+1)='" + orderpart + "'"
                                                + " OR SUBSTR(SUBSTR(TRIM(A.ABKKDZEICH),INSTR(TRIM(A.ABKKDZEICH),'/',1,2)+1),1,"
                                                + " INSTR(SUBSTR(TRIM(A.ABKKDZEICH),INSTR(TRIM(A.ABKKDZEICH),'/',1,2)+1),'-',1)-1)"
                                                + " ='" + orderpart + "'"
                                                + " OR SUBSTR(SUBSTR(TRIM(A.ABKKDZEICH),INSTR(TRIM(A.ABKKDZEICH),'/',1,2)+1),1,"
                                                + " INSTR(SUBSTR(TRIM(A.ABKKDZEICH),INSTR(TRIM(A.ABKKDZEICH),'/',1,2)+1),'/',1) -1)"
                                                + " ='" + orderpart + "'"
                                                + " OR SUBSTR(TRIM(A.ABKKDZEICH),INSTR(TRIM(A.ABKKDZEICH),'/',1,3)+1) ='" + orderpart + "' )"
                                                + " and B.ABPLOEKZ = ' '"
                                                + " AND (B.ABPART,B.ABPVAR,B.ABPFARBE) IN"
                                                + " (SELECT A.GAGART,A.GAGVAR,A.GAGFARBE FROM GASTGA A"
                                                + " WHERE A.GAGART = '" + strART + "' AND A.GAGVAR ='" + strVAR + "'"
                                                + " AND A.GAGFARBE ='" + strFARBE + "'"
                                                + " UNION ALL"
                                                + " SELECT A.GAGGART,A.GAGGVAR,A.GAGGFARBE"
                                                + " FROM GASTGA A CONNECT BY PRIOR A.GAGGART = A.GAGART AND PRIOR A.GAGGVAR = A.GAGVAR"
                                                + " AND PRIOR A.GAGGFARBE = A.GAGFARBE"
                                                + " START WITH A.GAGART = '" + strART + "' AND A.GAGVAR ='" + strVAR + "'"
                                                + " AND A.GAGFARBE ='" + strFARBE + "')"
                                                + " ORDER BY ENTERDATE,FLFD,POS ";
                // The delivery branch scales VVTKG and VVTRUECKKG by 0.001 and fixes UNIT to 'KG'.
                // The production branch inner-joins ABAUFM rows with ABAAPOS '0001' and ABAAUFTYP
                // 'V' and ABFOLGE rows with ABFKST '0122', so a position lacking either drops out,
                // and keeps only blank ABPLOEKZ; LIEFDAT and subquery E are outer joins, NVL
                // supplying 'Internal Production' or 'Sample Yarn Works'. BATQTY is
                // (ABASGESGEW-ABARSTSGEW)*0.001, and LASTDATE is the latest ABANEUDAT among ABAUFM
                // rows numbered above '0001'.
                ds = base.Connect2Proxy(orlReadCommand);
                if (ds.Tables.Count > 0)
                {
                    // Named ABPOS so the foreach below and callers can find the table by that
                    // name.
                    ds.Tables[0].TableName = tabName1;
                    // Each SUPPLIER is turned back into bytes with ISO-8859-1, one byte per
                    // character up to U+00FF, and those bytes are read as GB2312, so a pair of
                    // characters holding one double-byte code becomes a single Chinese character.
                    // ASCII text such as the NVL default 'Sample Yarn Works' decodes to the same
                    // characters.
                    foreach (DataRow dwABPOS in ds.Tables[tabName1].Rows)
                    {
                        //SUPPLIER
                        byText = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwABPOS["SUPPLIER"].ToString().Trim());
                        str = System.Text.Encoding.GetEncoding("gb2312").GetString(byText);
                        // The decoded name replaces the stored one in the row that is returned;
                        // trailing blanks were trimmed before encoding.
                        dwABPOS["SUPPLIER"] = str;
                    }
                }
                // Merge copies the ABPOS table, with decoded suppliers, into the returned set.
                dsReturn.Merge(ds);
            }
            catch (Exception ex)
            {
                // Logs and falls through; a failed query returns an empty DataSet, not null.
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsReturn;
        }

        //REMARK From TXTIND
        //TXTKON
        public DataSet GetREMARK(DataRow dwVKPOS)
        {
            // Works on dwVKPOS in place: it reads VKPAUFLFD and VKPAUFPOS and writes REMARK, so
            // the row must belong to a table with all three columns, as GetVKPOS's VKPOS table
            // has.
            String tabName1 = "REMARK"; 
            DataSet dsReturn = new DataSet();
            DataSet ds = new DataSet();
            DataTable table = null ;
            // strAUFLFD is the numeric VKPAUFLFD as text, compared with TO_NUMBER of characters 3
            // to 8 of TXTISIND; strAUFPOS is used as stored, without trimming, against characters
            // 9 to 11.
            String strAUFLFD = dwVKPOS["VKPAUFLFD"].ToString().Replace("'", "''");
            String strAUFPOS = dwVKPOS["VKPAUFPOS"].ToString().Replace("'", "''");

            byte[] byText;
            String str;

            try
            {
                // Overwrites the shared command; when called from GetVKPOS's loop, the caller's
                // query has already returned.
                orlReadCommand = OracleDB.CreateCommand();
                // TXTISIND is read as a fixed layout: characters 1 and 2 two blanks, 3 to 8 the
                // order number, 9 to 11 the position or '000', 12 to 15 'IVDI'. Text for the whole
                // order ('000') and for this position both match, and ORDER BY 1 sorts them by
                // FPOS, so with position '001' the '000' lines come first.
                orlReadCommand.CommandText = " SELECT SUBSTR(A.TXTISIND,9,3) AS FPOS,B.TXTKTEXT FROM TXTIND A,TXTKON B"
                                           + " WHERE A.TXTIMANDANT = B.TXTKMANDANT"
                                           + " AND A.TXTIPIND = B.TXTKPIND"
                                           + " AND SUBSTR(A.TXTISIND,1,2) = '  '"
                                           + " AND TO_NUMBER(SUBSTR(A.TXTISIND,3,6)) = '" + strAUFLFD + "'"
                                           + " AND (SUBSTR(A.TXTISIND,9,3) = '" + strAUFPOS + "' OR SUBSTR(A.TXTISIND,9,3) = '000')"
                                           + " AND SUBSTR(A.TXTISIND,12,4) = 'IVDI'"
                                           + " ORDER BY 1 ";
                ds = base.Connect2Proxy(orlReadCommand);
                if (ds.Tables.Count > 0)
                {
                    // Renamed to REMARK so the merged result carries that table name.
                    ds.Tables[0].TableName = tabName1;
                    table = ds.Tables[0];
                    // Starts empty, so a result with no rows sets REMARK to an empty string
                    // instead of leaving the NULL from GetVKPOS's query.
                    String strREMARK = "";
                    foreach (DataRow dwREMARK in table.Rows)
                    {
                        // Same ISO-8859-1 to GB2312 re-decoding as SUPPLIER in GetABPOS; each
                        // trimmed line is appended followed by a newline, so text lines 'A' and
                        // 'B' give 'A', newline, 'B', newline, the final newline kept.
                        byText = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwREMARK["TXTKTEXT"].ToString().Trim());
                        str = System.Text.Encoding.GetEncoding("gb2312").GetString(byText);
                        strREMARK =strREMARK+ str+ System.Environment.NewLine;
                    }
                    // Written only when a table came back; if Connect2Proxy returned no tables or
                    // threw, REMARK keeps its earlier value.
                    dwVKPOS["REMARK"] = strREMARK;
                }
                // The raw text rows are also returned in a REMARK table for callers that want them
                // separately.
                dsReturn.Merge(ds);
            }
            catch (Exception ex)
            {
                // Logs and returns without touching REMARK further, which lets GetVKPOS's loop
                // continue with the next row.
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsReturn;
        }

        /// <summary>
        /// Collects the report's position data for the ORDER in dwUI: the result holds only the
        /// VKPOS table built by GetVKPOS, remarks included, or nothing when that query failed;
        /// purchase, delivery and production lines are not added here.
        /// </summary>
        public DataSet BuildFLTCOTSData(DataRow dwUI)
        {
            DataSet dsRet = new DataSet();
            DataSet ds = new DataSet();

            try
            {
                // GetVKPOS catches its own errors, so this call returns an empty set rather than
                // throwing when the query fails.
                ds = GetVKPOS(dwUI);
                // Merge copies GetVKPOS's tables into dsRet, which is returned even if empty.
                dsRet.Merge(ds);
            }
            catch (Exception ex)
            {
                // Logs anything thrown outside GetVKPOS's own handling, such as during the merge,
                // and still returns dsRet.
                Tracer.Error(ex.StackTrace, ex);
            }
            return dsRet;
        }
    }
}
