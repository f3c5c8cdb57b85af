/*
 * Typed records for a SPAN risk-parameter file, each holding SPAN_SOURCE_ID and REC_TEXT through
 * RSK_SPAN_REC, plus three control classes pairing exchange, product and SPAN codes. Most classes
 * in the second group add no fields of their own and take their shape by inheriting from an
 * earlier record or from an SP6_ class. They stay separate types so each can be told apart by its
 * type and stored apart; the tests count RSK_SPAN_REC81 and RSK_SPAN_REC60 rows separately even
 * though both carry the same fields.
 */
using System;
using System.Collections.Generic;

namespace lib.span.DataEntity
{
    /// <summary>
    /// SPAN_SOURCE_ID ties each control entry to the records loaded from it.
    /// </summary>
    public class RSK_SPAN_CTRL { public String SPAN_SOURCE_ID, SPAN_FILE_PATH; }
    public class RSK_ORGMAST_CTRL { public String EXCH_CODE, SPAN_EXCH_CODE; }
    public class RSK_SPAN_EXCH_INFO { public String EXCH_CODE, PROD_CODE, SPAN_PROD_CODE; }

    public class RSK_SPAN_REC { public String SPAN_SOURCE_ID, REC_TEXT; }

    public class RSK_SPAN_REC0 : RSK_SPAN_REC { public String BUSINESS_DATE, FILE_FORMAT; }
    public class RSK_SPAN_REC1 : RSK_SPAN_REC { public String EXCH_ACRONYM; }
    public class RSK_SPAN_REC2 : RSK_SPAN_REC { public String COMB_COMMOD_CODE; public List<String> PROD_CODE = new List<String>(); public List<decimal> RISK_DEC_LOC = new List<decimal>(); }
    public class RSK_SPAN_REC3 : RSK_SPAN_REC { public String COMB_COMMOD_CODE; public List<IntraCommodMonth> MONTH_TIERS = new List<IntraCommodMonth>(); }
    public class RSK_SPAN_REC4 : RSK_SPAN_REC { public String COMB_COMMOD_CODE, DELIVERY_PERIOD; public decimal DELIVERY_CHRG_RATE, SOM_RATE; }
    public class RSK_SPAN_REC5 : RSK_SPAN_REC { }
    /// <summary>
    /// Through InterCommodSpreadCredit this record gets Priority, CreditRate, the three leg lists
    /// and AddLeg, on top of the base record fields.
    /// </summary>
    public class RSK_SPAN_REC6 : InterCommodSpreadCredit { }
    public class RSK_SPAN_REC81 : RSK_SPAN_REC { public String PROD_CODE, PUT_CALL, FUT_PERIOD, OPT_PERIOD; public decimal STRIKE; public List<decimal> RISK_ARRAY = new List<decimal>(); }
    /// <summary>
    /// Adds DELTA and PRICE to the product, period, strike and RISK_ARRAY fields of RSK_SPAN_REC81;
    /// the reader test reads RISK_ARRAY[1], DELTA and PRICE from one such record.
    /// </summary>
    public class RSK_SPAN_REC82 : RSK_SPAN_REC81 { public decimal DELTA, PRICE; }
    public class RSK_SPAN_RECB : RSK_SPAN_REC { public String PROD_CODE; public decimal PRICE_SCAN, DELTA_SCALE; }
    /// <summary>
    /// IntraCommodSpreadChrg does not say which combined commodity a charge belongs to, so this
    /// record adds COMB_COMMOD_CODE.
    /// </summary>
    public class RSK_SPAN_RECC : IntraCommodSpreadChrg { public String COMB_COMMOD_CODE; }
    public class RSK_SPAN_RECP : RSK_SPAN_REC { public String PROD_CODE; public decimal SETTLE_DEC_LOC, VALUE_FACTOR; }
    /// <summary>
    /// RSK_SPAN_RECT and RSK_SPAN_REC13 both have CCYRate's FromCCY, ToCCY and Rate.
    /// </summary>
    public class RSK_SPAN_RECT : CCYRate { }

    public class RSK_SPAN_REC11 : RSK_SPAN_REC { }
    public class RSK_SPAN_REC12 : RSK_SPAN_REC { }
    public class RSK_SPAN_REC13 : CCYRate { }
    public class RSK_SPAN_REC14 : InterCommodSpreadCredit { }
    public class RSK_SPAN_REC15 : RSK_SPAN_REC { }
    public class RSK_SPAN_REC16 : RSK_SPAN_REC { }
    public class RSK_SPAN_REC20 : SP6_Exchange_Details_Rec20 { }
    public class RSK_SPAN_REC30 : SP6_CombinedContractDlt_30 { }
    public class RSK_SPAN_REC31 : RSK_SPAN_REC3 { }
    public class RSK_SPAN_REC32 : RSK_SPAN_RECC { }
    public class RSK_SPAN_REC33 : RSK_SPAN_REC4 { }
    public class RSK_SPAN_REC34 : RSK_SPAN_REC { }
    public class RSK_SPAN_REC35 : RSK_SPAN_REC { }
    public class RSK_SPAN_REC36 : RSK_SPAN_REC { }
    public class RSK_SPAN_REC40 : SP6_ContractDtls_Rec40 { }
    public class RSK_SPAN_REC50 : SP6_ContractExpiryDtls_Rec50 { }
    /// <summary>
    /// Same fields as RSK_SPAN_REC82, and through it RSK_SPAN_REC81.
    /// </summary>
    public class RSK_SPAN_REC60 : RSK_SPAN_REC82 { }

    /// <summary>
    /// The four SP6_ classes are the shapes that RSK_SPAN_REC20, REC30, REC40 and REC50 inherit.
    /// </summary>
    public class SP6_Exchange_Details_Rec20 : RSK_SPAN_REC { public String EXCH_CODE; }
    public class SP6_CombinedContractDlt_30 : RSK_SPAN_REC { public String COMB_COMMOD_CODE; public decimal SOM_RATE; }
    public class SP6_ContractDtls_Rec40 : RSK_SPAN_REC { public String CONTRACT_CODE; public decimal TICK_DENOMINATOR, MIN_FLUCTUATION, TICK_VALUE, SCAN_RANGE; }
    public class SP6_ContractExpiryDtls_Rec50 : RSK_SPAN_REC { public String EXPIRY_PERIOD; }
}
