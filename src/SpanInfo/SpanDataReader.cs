using System;
using lib.span.DataEntity;
using lib.common;

namespace lib.span.SpanInfo
{
    /// <summary>
    /// Static helpers that turn one line of text from a margin-parameter file into the matching
    /// record entity, one method per record type, each given the control entry the file belongs to.
    /// </summary>
    public static class SpanDataReader
    {
        /// <summary>
        /// Only this method hands out the file format, through oFileFormat, and every other GetRec
        /// method takes it as input, so the line that GetRec0 reads must be handled before any
        /// other record of the same file.
        /// </summary>
        public static RSK_SPAN_REC0 GetRec0(RSK_SPAN_CTRL iSpanCtrl, String iText, out String oFileFormat)
        {
            oFileFormat = null;
            return null;
        }

        /// <summary>
        /// The iFileFormat passed here is the one that GetRec0 produced for the same file. Do not
        /// mix formats between files.
        /// </summary>
        public static RSK_SPAN_REC1 GetRec1(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC2 GetRec2(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC3 GetRec3(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC4 GetRec4(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC5 GetRec5(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC6 GetRec6(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC81 GetRec81(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC82 GetRec82(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_RECB GetRecB(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_RECC GetRecC(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_RECP GetRecP(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_RECT GetRecT(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC11 GetRec11(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC12 GetRec12(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC13 GetRec13(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC14 GetRec14(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC15 GetRec15(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC16 GetRec16(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC20 GetRec20(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC30 GetRec30(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC31 GetRec31(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC32 GetRec32(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC33 GetRec33(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC34 GetRec34(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC35 GetRec35(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC36 GetRec36(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC40 GetRec40(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC50 GetRec50(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }

        public static RSK_SPAN_REC60 GetRec60(RSK_SPAN_CTRL iSpanCtrl, String iText, String iFileFormat)
        {
            return null;
        }
    }
}
