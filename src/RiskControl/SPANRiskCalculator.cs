using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using lib.span.DataEntity;
using lib.span.SpanInfo;
using lib.common;
using log4net;
using lib.common.LibException;

namespace lib.span.RiskControl {
    /// <summary>
    /// Provide SPAN Margin Calculation
    /// </summary>
    public class SPANRiskCalculator {
        
        /// <summary>
        /// Source of SPAN parameters for this calculator; it is never assigned within this class.
        /// </summary>
        private SpanInfoController spanInfoCtrl;

        /// <summary>
        /// Provides a method for SPAN Margin Calculation
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CombinedCommodityContainer CalculateSPANMargin(AccountData iAccount, SpanInfoFactory iSpanInfoFactory,
                                               CombinedCommodityContainer iCombCommod, int iWorstCase) {
            // Returns null here, so callers must check for a null container before reading margin
            // figures from it.
            return null;
        }
        
        /// <summary>
        /// Calculate the Inter-Commodity Spread Credit/Charge.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalculateInterCommodSpreadCredit(AccountData iAccount, List<CombinedCommodityContainer> iCombCommodList){
}

        /// <summary>
        /// Calculates the Scan Risk, Intra-Commodity Spread Charge, Delivery Months Charge, Short Option Minimum, Net Option Value,
        /// and Margin Requirement of a single CombinedCommodity (or Account if Cross-SPAN not being used).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalSpanRequirement(AccountData iAccount, CombinedCommodityContainer iCombCommod, int iWorstCase, double dClientMarginMultiplier) {
        }

        /// <summary>
        /// Calculate the Scan Risk
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalScanRisk(AccountData iAccount, SpanInfoFactory iSpanInfoFactory,
                                               CombinedCommodityContainer iCombCommod, int iWorstCase) {
                }

        /// <summary>
        /// Calculates the Intra-Commodity Spread Charge
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalIntraCommodSprdChrg(AccountData iAccount, SpanInfoFactory iSpanInfoFactory,
                                                           CombinedCommodityContainer iCombCommod, int iWorstCase) {
        }

        /// <summary>
        /// Construct a IntraCommodDeltaByContractPeriod List from the Intra Commodity Spread Positions
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConstructDeltaByContractPeriod(List<IntraCommodDeltaByContractPeriod> iDeltaByContractPeriod,
                                            string iContractPeriod, decimal iFutPriceScanRange, decimal iPosDelta, decimal iComboDelta) {
        }

        /// <summary>
        /// Handle a specific special case of the "Bottom Line Spread Netting".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComboOrderMaxDeltaTrailS1(SpanInfoFactory iSpanInfoFactory, List<IntraCommodDeltaByContractPeriod> iDeltaByContractPeriod,
                                                            List<SpanPositionData> iSpanPositionList, int iWorstCase) {
        }

        /// <summary>
        /// Handle a specific special case of the "Bottom Line Spread Netting".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComboOrderMaxDeltaTrailS2(SpanInfoFactory iSpanInfoFactory, List<IntraCommodDeltaByContractPeriod> iDeltaByContractPeriod,
                                                            List<SpanPositionData> iSpanPositionList, int iWorstCase) {
        }

        /// <summary>
        /// Returns the spread delta available for a tier pair; iDeltaSideFactor selects which side
        /// (long or short) is read. Here it always yields zero, so no spread is formed from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private decimal GetSprdDelta(IntraCommodSpreadChrg iSprdChrg, List<IntraCommodDeltaByTier> iSprdDeltaList, decimal iDeltaSideFactor) {
            return 0;
        }

        /// <summary>
        /// Consumes iConsumeDelta from the tier deltas. The result reports whether consumption
        /// succeeded and is always true here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConsumeSprdDelta(IntraCommodSpreadChrg iSprdChrg, List<IntraCommodDeltaByTier> iSprdDeltaList, decimal iDeltaSideFactor,
                                    decimal iConsumeDelta) {
            return true;
        }

        /// <summary>
        /// GetMonthTier match the contract period with specified intra commodity month tier.
        ///  </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMonthTier(string iSpanFactoryName, string iCombinedCommodCode, List<IntraCommodMonth> iIntraMonthList, string iContractPeriod) {
            // A null result means the contract period matched no month tier, so callers must
            // handle null before using it as a tier key.
            return null;
        }

        /// <summary>
        /// Builds the per-tier charge list from the computed deltas. It returns null here, so
        /// callers must not iterate the result without a null check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<IntraCommodSpreadChrg> ConstructSpreadTierChrgList(CombinedCommodityData iCombCommodity, List<IntraCommodDeltaByTier> iSprdDeltaList) {
            return null;
        }

        /// <summary>
        /// Calculates the Delivery Months Charge
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalDeliveryChrg(AccountData iAccount, SpanInfoFactory iSpanInfoFactory,
                                                        CombinedCommodityContainer iCombCommod, int iWorstCase) {
        }

        /// <summary>
        /// Short option minimum for the combined commodity; it takes the same inputs as the other
        /// charge steps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalShortOptionMin(AccountData iAccount, SpanInfoFactory iSpanInfoFactory,
                                                    CombinedCommodityContainer iCombCommod, int iWorstCase) {}

        /// <summary>
        /// Net option value for the combined commodity; it uses the same inputs as the scan risk
        /// step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalNetOptionValue(AccountData iAccount, SpanInfoFactory iSpanInfoFactory,
                                                      CombinedCommodityContainer iCombCommod, int iWorstCase) {
        }

        /// <summary>
        /// A zero result means no option value contributes for the given price type and value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private decimal GetOptionValue(SpanInfoFactory iSpanInfoFactory, 
                                            string iSpanExchCode, string iSpanProductCode, string iPriceType, decimal iPriceValue) {
            return 0;
        }

        /// <summary>
        /// Inter-commodity counterpart of GetSprdDelta; iDeltaSelector and iWorseCaseNo pick which
        /// delta figure is read across all combined commodities. Here it always yields zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private decimal GetSprdCrDelta(string iSpandSourceId, InterCommodSpreadCredit iSprdCr,
                                    List<CombinedCommodityContainer> iCombCommodList, decimal iDeltaSideFactor, 
                                    int iDeltaSelector, int iWorseCaseNo) {
            return 0;
        }

        /// <summary>
        /// Consumes iConsumeDelta across the combined commodity list for one credit leg. It always
        /// reports success here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConsumeSprdCrDelta(string iSpandSourceId, InterCommodSpreadCredit iSprdCr,
                                    List<CombinedCommodityContainer> iCombCommodList, decimal iDeltaSideFactor, int iDeltaSelector,
                                    int iWorseCaseNo, decimal iConsumeDelta) {
            return true;
        }
		
        /// <summary>
        /// Price scan range for the product. A zero result gives a zero range to anything scaled by
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private decimal GetFuturePriceScan(SpanInfoFactory iSpanInfoFactory, string iSpanProductCode) {
		    return 0;
		}
    }
}
