/*
 * Plain data holders for a SPAN margin calculation. Positions carry scan-risk arrays and a series
 * key. Combined commodities carry tier and spread-charge lists. Containers pair one combined
 * commodity with its positions and hold the charge totals worked out for them. Inter-commodity
 * credits hold their legs in three parallel lists that AddLeg keeps aligned.
 */
using System;
using System.Collections.Generic;

namespace lib.span.DataEntity
{
    public class AccountData { public String AccountId; }

    public class SpanPositionData
    {
        public String SpanExchCode, SpanProductCode, ContractType, ContractPeriod, OptionPeriod;
        public decimal Strike, Qty, Delta, DeltaScale, Price;
        public decimal[] ScanRisk;

        public String SeriesKey
        {
            // Joins product, contract type, contract period, option period and the strike cast to
            // Int64 with "|". For example, an NQ future for 202703 with no option period and
            // strike 0 gives "NQ|F|202703||0". A null period joins as an empty field. The cast
            // truncates, so a strike of 9500.7 becomes 9500.
            get { return String.Join("|", SpanProductCode, ContractType, ContractPeriod, OptionPeriod, (Int64)Strike); }
        }
    }

    public class CombinedCommodityData
    {
        public String SpanSourceId, SpanExchCode, CombCommodCode, DeliveryPeriod;
        /// <summary>
        /// Both lists start empty, so records can be appended without a null check.
        /// </summary>
        public List<IntraCommodMonth> IntraMonthList = new List<IntraCommodMonth>();
        public List<IntraCommodSpreadChrg> IntraSpreadChrgList = new List<IntraCommodSpreadChrg>();
        public decimal DeliveryChrgRate, ShortOptionMinRate;
    }

    public class CombinedCommodityContainer
    {
        public CombinedCommodityData CombCommodity;
        public List<SpanPositionData> SpanPositionList = new List<SpanPositionData>();
        /// <summary>
        /// These totals start at zero; the tests read them after SPANRiskCalculator has run on the
        /// container.
        /// </summary>
        public decimal ScanRisk, IntraCommodSprdChrg, DeliveryChrg, ShortOptionMin, NetOptionValue, InterCommodSprdCredit, SpanRequirement, RemainDelta, WeightedPriceRisk;
    }

    public class IntraCommodMonth { public String Tier, StartPeriod, EndPeriod; }
    public class IntraCommodSpreadChrg : RSK_SPAN_REC { public String TierA, TierB; public decimal Priority, ChargeRate; }
    public class IntraCommodDeltaByTier { public String Tier; public decimal LongDelta, ShortDelta; }
    public class IntraCommodDeltaByContractPeriod { public String ContractPeriod; public decimal FutPriceScanRange, PosDelta, ComboDelta; }

    public class InterCommodSpreadCredit : RSK_SPAN_REC
    {
        public decimal Priority, CreditRate;
        public List<String> LegExchCode = new List<String>(), LegCombCommod = new List<String>();
        public List<decimal> LegDeltaRatio = new List<decimal>();

        /// <summary>
        /// Appends to all three lists in one call, so index i in each list describes the same leg;
        /// adding to one list alone breaks that pairing.
        /// </summary>
        public void AddLeg(String iExchCode, String iCombCommod, decimal iDeltaRatio)
        {
            LegExchCode.Add(iExchCode);
            LegCombCommod.Add(iCombCommod);
            LegDeltaRatio.Add(iDeltaRatio);
        }
    }

    public class CCYRate : RSK_SPAN_REC { public String FromCCY, ToCCY; public decimal Rate; }
}
