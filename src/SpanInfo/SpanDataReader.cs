/*
 * Turns single lines of a fixed-width SPAN text file into typed record objects, with one public
 * GetRecXX method for each record kind. Each method reads fields by 1-based column and width
 * through Text and Num, stores them on a new record, and passes the record through Fill, which
 * stamps the source id and keeps the raw line. Repeating groups, such as product slots, month
 * tiers, spread legs and risk arrays, are read in fixed steps until a slot is blank or a column
 * limit is reached. The controller calls GetRec0 on a file's first line, and the format it returns
 * through its out parameter is handed to every later GetRec call.
 */
using System;
using System.Globalization;
using lib.span.DataEntity;
using lib.common;

namespace lib.span.SpanInfo
{
    public static class SpanDataReader
    {
        /// <summary>
        /// When the first two columns hold "10", the format is set to "SP6" and the business date
        /// is taken from columns 6-13. Otherwise the format comes from columns 36-37 and the date
        /// from columns 9-16.
        /// </summary>
        public static RSK_SPAN_REC0 GetRec0(RSK_SPAN_CTRL iSpanCtrl, String iText, out String oFileFormat)
        {
            bool london = Text(iText, 1, 2) == "10";
            oFileFormat = london ? "SP6" : Text(iText, 36, 2);
            return Fill(new RSK_SPAN_REC0 { BUSINESS_DATE = Text(iText, london ? 6 : 9, 8), FILE_FORMAT = oFileFormat }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC1 GetRec1(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            // The exchange acronym in columns 3-5 becomes the factory key in the controller.
            return Fill(new RSK_SPAN_REC1 { EXCH_ACRONYM = Text(iText, 3, 3) }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC2 GetRec2(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            RSK_SPAN_REC2 rec = Fill(new RSK_SPAN_REC2 { COMB_COMMOD_CODE = Text(iText, 7, 6) }, iSpanCtrl, iText);
            // Reads up to six product slots, 16 columns apart from column 23 (23, 39, 55, 71, 87,
            // 103). Each slot is a 10-character product code with a 2-digit risk decimal location
            // 13 columns in. The loop stops at the first blank code, so PROD_CODE and RISK_DEC_LOC
            // stay the same length and in step.
            for (int c = 23; c < 119 && Text(iText, c, 10) != ""; c += 16)
            {
                rec.PROD_CODE.Add(Text(iText, c, 10));
                rec.RISK_DEC_LOC.Add(Num(iText, c + 13, 2));
            }
            return rec;
        }

        public static RSK_SPAN_REC3 GetRec3(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            RSK_SPAN_REC3 rec = Fill(new RSK_SPAN_REC3 { COMB_COMMOD_CODE = Text(iText, 3, 6) }, iSpanCtrl, iText);
            // Reads up to four tiers, 14 columns apart from column 11. Each is a 2-character tier
            // followed by 6-character start and end periods, and a blank tier ends the list.
            for (int c = 11; c < 67 && Text(iText, c, 2) != ""; c += 14)
                rec.MONTH_TIERS.Add(new IntraCommodMonth { Tier = Text(iText, c, 2), StartPeriod = Text(iText, c + 2, 6), EndPeriod = Text(iText, c + 8, 6) });
            return rec;
        }

        public static RSK_SPAN_REC4 GetRec4(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            // No decimal count is passed, so the rates read as whole numbers: "0001250" gives
            // 1250.
            return Fill(new RSK_SPAN_REC4 { COMB_COMMOD_CODE = Text(iText, 3, 6), DELIVERY_PERIOD = Text(iText, 15, 6), DELIVERY_CHRG_RATE = Num(iText, 28, 7), SOM_RATE = Num(iText, 63, 7) }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC5 GetRec5(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_REC5(), iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC6 GetRec6(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            // The credit rate carries six implied decimals, so "0500000" reads as 0.5.
            RSK_SPAN_REC6 rec = Fill(new RSK_SPAN_REC6 { Priority = Num(iText, 6, 4), CreditRate = Num(iText, 10, 7, 6) }, iSpanCtrl, iText);
            // Reads up to four legs, 18 columns apart from column 17. Each leg has a 3-character
            // exchange, a 6-character combined commodity at +4, a 7-digit ratio with four implied
            // decimals at +10 and a side flag at +17. A "B" flag makes the ratio negative, so
            // "0012500" with "B" gives -1.25. A blank commodity ends the loop.
            for (int c = 17; c < 89 && Text(iText, c + 4, 6) != ""; c += 18)
                rec.AddLeg(Text(iText, c, 3), Text(iText, c + 4, 6), Num(iText, c + 10, 7, 4) * (Text(iText, c + 17, 1) == "B" ? -1 : 1));
            return rec;
        }

        public static RSK_SPAN_REC81 GetRec81(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            // Reads nine risk values, where GetRec82 reads seven.
            return GetRiskArray<RSK_SPAN_REC81>(iSpanCtrl, iText, 9);
        }

        public static RSK_SPAN_REC82 GetRec82(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            // The seven risk values fill columns 55-96, so delta starts right after at column 97
            // with four implied decimals; price is a whole number.
            RSK_SPAN_REC82 rec = GetRiskArray<RSK_SPAN_REC82>(iSpanCtrl, iText, 7);
            rec.DELTA = Num(iText, 97, 6, 4);
            rec.PRICE = Num(iText, 111, 8);
            return rec;
        }

        public static RSK_SPAN_RECB GetRecB(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            // Delta scale has four implied decimals, while the price scan is read as a whole
            // number and scaled later by the controller.
            return Fill(new RSK_SPAN_RECB { PROD_CODE = Text(iText, 6, 10), PRICE_SCAN = Num(iText, 53, 5), DELTA_SCALE = Num(iText, 86, 6, 4) }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_RECC GetRecC(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_RECC { COMB_COMMOD_CODE = Text(iText, 3, 6), Priority = Num(iText, 11, 2),
                ChargeRate = Num(iText, 15, 7), TierA = Text(iText, 24, 2), TierB = Text(iText, 31, 2) }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_RECP GetRecP(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            // The value factor has seven implied decimals, so "00000500000000" reads as 50.
            return Fill(new RSK_SPAN_RECP { PROD_CODE = Text(iText, 6, 10), SETTLE_DEC_LOC = Num(iText, 34, 3), VALUE_FACTOR = Num(iText, 42, 14, 7) }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_RECT GetRecT(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_RECT { FromCCY = Text(iText, 3, 3), ToCCY = Text(iText, 7, 3), Rate = Num(iText, 11, 10, 6) }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC11 GetRec11(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_REC11(), iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC12 GetRec12(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_REC12(), iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC13 GetRec13(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            // Takes the same fields as GetRecT at shifted columns: currencies at 3-5 and 6-8, and
            // a rate from column 9 with six implied decimals.
            return Fill(new RSK_SPAN_REC13 { FromCCY = Text(iText, 3, 3), ToCCY = Text(iText, 6, 3), Rate = Num(iText, 9, 10, 6) }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC14 GetRec14(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            // The credit rate here has five implied decimals.
            RSK_SPAN_REC14 rec = Fill(new RSK_SPAN_REC14 { Priority = Num(iText, 6, 3), CreditRate = Num(iText, 11, 6, 5) }, iSpanCtrl, iText);
            // Reads up to four legs, 11 columns apart from column 26. Each has an exchange at c, a
            // 3-character combined commodity at c+3, a side flag at c+8 and a 2-digit whole ratio
            // at c+9, negated for "B". A blank commodity ends the loop.
            for (int c = 26; c < 70 && Text(iText, c + 3, 3) != ""; c += 11)
                rec.AddLeg(Text(iText, c, 3), Text(iText, c + 3, 3), Num(iText, c + 9, 2) * (Text(iText, c + 8, 1) == "B" ? -1 : 1));
            return rec;
        }

        public static RSK_SPAN_REC15 GetRec15(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_REC15(), iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC16 GetRec16(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_REC16(), iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC20 GetRec20(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_REC20 { EXCH_CODE = Text(iText, 3, 3) }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC30 GetRec30(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_REC30 { COMB_COMMOD_CODE = Text(iText, 3, 3), SOM_RATE = Num(iText, 45, 10) }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC31 GetRec31(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            RSK_SPAN_REC31 rec = Fill(new RSK_SPAN_REC31(), iSpanCtrl, iText);
            // The tier count in columns 3-4 caps the loop, and a blank tier stops it early. Slots
            // are 18 columns apart from column 5, and the end period sits at +10 rather than right
            // after the start period.
            for (int i = 0, c = 5; i < Num(iText, 3, 2) && Text(iText, c, 2) != ""; i++, c += 18)
                rec.MONTH_TIERS.Add(new IntraCommodMonth { Tier = Text(iText, c, 2), StartPeriod = Text(iText, c + 2, 6), EndPeriod = Text(iText, c + 10, 6) });
            return rec;
        }

        public static RSK_SPAN_REC32 GetRec32(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_REC32 { Priority = Num(iText, 3, 3), ChargeRate = Num(iText, 6, 10),
                TierA = Text(iText, 18, 2), TierB = Text(iText, 23, 2) }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC33 GetRec33(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_REC33 { DELIVERY_PERIOD = Text(iText, 5, 6), DELIVERY_CHRG_RATE = Num(iText, 23, 10) }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC34 GetRec34(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_REC34(), iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC35 GetRec35(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_REC35(), iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC36 GetRec36(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_REC36(), iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC40 GetRec40(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            // Tick value carries seven implied decimals. Denominator, minimum fluctuation and scan
            // range are whole numbers, which the controller turns into a value factor and a price
            // scan.
            return Fill(new RSK_SPAN_REC40 { CONTRACT_CODE = Text(iText, 3, 3), TICK_DENOMINATOR = Num(iText, 30, 6), MIN_FLUCTUATION = Num(iText, 36, 6), TICK_VALUE = Num(iText, 42, 14, 7), SCAN_RANGE = Num(iText, 76, 7) }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC50 GetRec50(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return Fill(new RSK_SPAN_REC50 { EXPIRY_PERIOD = Text(iText, 3, 6) }, iSpanCtrl, iText);
        }

        public static RSK_SPAN_REC60 GetRec60(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            // Delta has four implied decimals. Strike and price are whole numbers, and the
            // controller divides price by the contract's tick denominator.
            RSK_SPAN_REC60 rec = Fill(new RSK_SPAN_REC60 { STRIKE = Num(iText, 3, 8), PUT_CALL = Text(iText, 11, 2), PRICE = Num(iText, 18, 8), DELTA = Num(iText, 26, 9, 4) }, iSpanCtrl, iText);
            // Reads up to sixteen 7-column risk values from column 35, with the last slot at
            // column 140; a blank slot ends the array.
            for (int c = 35; c < 147 && Text(iText, c, 7) != ""; c += 7)
                rec.RISK_ARRAY.Add(Num(iText, c, 7));
            return rec;
        }

        /// <summary>
        /// Shared by GetRec81 and GetRec82, so both record types read the same header columns.
        /// Reads up to iCount 6-column risk values from column 55, stopping at the first blank one.
        /// </summary>
        private static T GetRiskArray<T>(RSK_SPAN_CTRL iSpanCtrl, String iText, int iCount) where T : RSK_SPAN_REC81, new()
        {
            T rec = Fill(new T { PROD_CODE = Text(iText, 6, 10), PUT_CALL = Text(iText, 29, 1), FUT_PERIOD = Text(iText, 30, 6), OPT_PERIOD = Text(iText, 39, 6), STRIKE = Num(iText, 48, 7) }, iSpanCtrl, iText);
            for (int i = 0, c = 55; i < iCount && Text(iText, c, 6) != ""; i++, c += 6)
                rec.RISK_ARRAY.Add(Num(iText, c, 6));
            return rec;
        }

        private static T Fill<T>(T iRec, RSK_SPAN_CTRL iSpanCtrl, String iText) where T : RSK_SPAN_REC
        {
            // Every record gets the control entry's source id and the whole raw line, so iSpanCtrl
            // must not be null. The same object is returned so callers can use it inline.
            iRec.SPAN_SOURCE_ID = iSpanCtrl.SPAN_SOURCE_ID;
            iRec.REC_TEXT = iText;
            return iRec;
        }

        private static String Text(String iText, int iCol, int iLen)
        {
            // Columns are 1-based. Padding first means a short line yields an empty string instead
            // of an out-of-range exception: Text("AB", 3, 2) pads to "AB  ", takes "  " and trims
            // it to "". Trimming makes any all-blank field "", which the loops use as their end
            // marker.
            return iText.PadRight(iCol + iLen - 1).Substring(iCol - 1, iLen).Trim();
        }

        private static decimal Num(String iText, int iCol, int iLen, int iDecimals = 0)
        {
            // A blank field gives 0. Otherwise the text is parsed with invariant culture and
            // shifted right by iDecimals, so "012345" with 2 decimals gives 123.45. Non-numeric
            // text throws, and ReadRecords catches that for the whole file.
            String field = Text(iText, iCol, iLen);
            return field == "" ? 0 : decimal.Parse(field, NumberStyles.Number, CultureInfo.InvariantCulture) / (decimal)Math.Pow(10, iDecimals);
        }
    }
}
