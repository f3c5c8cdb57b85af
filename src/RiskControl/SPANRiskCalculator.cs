/*
 * Computes SPAN margin figures for containers that each hold the positions of one combined
 * commodity. CalculateSPANMargin copies scan risk, delta and price from the factory's series onto
 * each position and drops positions that have no series. It then fills in scan risk,
 * intra-commodity spread charge, delivery charge, short option minimum and net option value, in
 * that order. The intra-commodity step also leaves RemainDelta and WeightedPriceRisk on each
 * container. CalculateInterCommodSpreadCredit reads and reduces those values across containers
 * while it accumulates InterCommodSprdCredit. CalSpanRequirement combines all these figures, so it
 * needs both earlier steps to have run.
 */
using System;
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
        /// Source of SPAN parameters for this calculator: the controller's single instance.
        /// </summary>
        private SpanInfoController spanInfoCtrl = SpanInfoController.Instance;

        /// <summary>
        /// Provides a method for SPAN Margin Calculation
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CombinedCommodityContainer CalculateSPANMargin(AccountData iAccount, SpanInfoFactory iSpanInfoFactory,
                                               CombinedCommodityContainer iCombCommod, int iWorstCase) {
            // The loop runs over a copy made by ToList because it removes unmatched positions from
            // the list. Removing from the list being enumerated would make the enumerator throw.
            foreach (SpanPositionData p in iCombCommod.SpanPositionList.ToList()) {
                SpanPositionData series;
                if (iSpanInfoFactory.SeriesList.TryGetValue(p.SeriesKey, out series)) {
                    p.ScanRisk = series.ScanRisk;
                    p.Delta = series.Delta;
                    p.DeltaScale = series.DeltaScale;
                    p.Price = series.Price;
                } else if (iCombCommod.SpanPositionList.Remove(p))
                    Logger.WriteError("Account " + iAccount.AccountId + ": no SPAN series " + p.SeriesKey);
            }
            // The later steps read only the series values copied above, so these calls must follow
            // the loop.
            CalScanRisk(iAccount, iSpanInfoFactory, iCombCommod, iWorstCase);
            CalIntraCommodSprdChrg(iAccount, iSpanInfoFactory, iCombCommod, iWorstCase);
            CalDeliveryChrg(iAccount, iSpanInfoFactory, iCombCommod, iWorstCase);
            CalShortOptionMin(iAccount, iSpanInfoFactory, iCombCommod, iWorstCase);
            CalNetOptionValue(iAccount, iSpanInfoFactory, iCombCommod, iWorstCase);
            return iCombCommod;
        }
        
        /// <summary>
        /// Calculate the Inter-Commodity Spread Credit/Charge.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalculateInterCommodSpreadCredit(AccountData iAccount, List<CombinedCommodityContainer> iCombCommodList){
            // Only source ids with entries in InterCommodCreditCache take part. Each credit is
            // tried first for side 1 and then for side -1. Each call consumes the spread units
            // just measured, so credits taken earlier reduce the RemainDelta that later credits
            // can use.
            foreach (string sourceId in iCombCommodList.Select(c => c.CombCommodity.SpanSourceId).Distinct().Where(spanInfoCtrl.InterCommodCreditCache.ContainsKey).ToList())
                foreach (InterCommodSpreadCredit sprdCr in spanInfoCtrl.InterCommodCreditCache[sourceId].Values)
                    foreach (decimal side in new decimal[] { 1, -1 })
                        ConsumeSprdCrDelta(sourceId, sprdCr, iCombCommodList, side, 0, 0, GetSprdCrDelta(sourceId, sprdCr, iCombCommodList, side, 0, 0));
        }

        /// <summary>
        /// Calculates the Scan Risk, Intra-Commodity Spread Charge, Delivery Months Charge, Short Option Minimum, Net Option Value,
        /// and Margin Requirement of a single CombinedCommodity (or Account if Cross-SPAN not being used).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalSpanRequirement(AccountData iAccount, CombinedCommodityContainer iCombCommod, int iWorstCase, double dClientMarginMultiplier) {
            // The charges net of inter-commodity credit are floored at the short option minimum,
            // scaled by the client multiplier, and the net option value is then subtracted.
            // Example: ScanRisk 100, intra 20, delivery 5 and credit 15 give 110, which beats
            // ShortOptionMin 50. Then 110 * 1.5 - NetOptionValue 30 = 135.
            iCombCommod.SpanRequirement = Math.Max(iCombCommod.ScanRisk + iCombCommod.IntraCommodSprdChrg + iCombCommod.DeliveryChrg - iCombCommod.InterCommodSprdCredit, iCombCommod.ShortOptionMin)
                                          * (decimal)dClientMarginMultiplier - iCombCommod.NetOptionValue;
        }

        /// <summary>
        /// Calculate the Scan Risk
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalScanRisk(AccountData iAccount, SpanInfoFactory iSpanInfoFactory,
                                               CombinedCommodityContainer iCombCommod, int iWorstCase) {
            // Each scenario index s from 0 to iWorstCase - 1 sums Qty * ScanRisk[s] over all
            // positions, so every position's ScanRisk must have at least iWorstCase entries.
            decimal[] loss = new decimal[iWorstCase];
            foreach (SpanPositionData p in iCombCommod.SpanPositionList)
                for (int s = 0; s < iWorstCase; s++)
                    loss[s] += p.Qty * p.ScanRisk[s];
            // The chosen scenario loss is clamped at zero. Example: positions with Qty 2 and risks
            // [10, -5] and Qty -1 and risks [4, 6] give losses [16, -16], and the result is 16.
            iCombCommod.ScanRisk = Math.Max(0, spanInfoCtrl.GetMaxDecimalValue(loss));
        }

        /// <summary>
        /// Calculates the Intra-Commodity Spread Charge
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalIntraCommodSprdChrg(AccountData iAccount, SpanInfoFactory iSpanInfoFactory,
                                                           CombinedCommodityContainer iCombCommod, int iWorstCase) {
            CombinedCommodityData comb = iCombCommod.CombCommodity;
            List<IntraCommodDeltaByContractPeriod> periods = new List<IntraCommodDeltaByContractPeriod>();
            // Futures are added before options. ConstructDeltaByContractPeriod keeps the scan
            // range of the first position it sees for a period, so a future's range takes
            // precedence.
            ComboOrderMaxDeltaTrailS1(iSpanInfoFactory, periods, iCombCommod.SpanPositionList, iWorstCase);
            ComboOrderMaxDeltaTrailS2(iSpanInfoFactory, periods, iCombCommod.SpanPositionList, iWorstCase);
            decimal comboDelta = periods.Sum(d => Math.Abs(d.ComboDelta));
            // This is a delta-weighted average price scan range, guarded against division by zero.
            // Example: periods with PosDelta 10 and range 5, and PosDelta -4 and range 6, with
            // ComboDelta 10 and -4, give (50 + 24) / 14 ≈ 5.29.
            iCombCommod.WeightedPriceRisk = comboDelta == 0 ? 0 : periods.Sum(d => Math.Abs(d.PosDelta * d.FutPriceScanRange)) / comboDelta;
            // RemainDelta is the signed net delta that the inter-commodity credit later consumes.
            iCombCommod.RemainDelta = periods.Sum(d => d.ComboDelta);
            // Periods that fall in no month tier get a null key and are dropped. Within each tier,
            // positive period deltas add to LongDelta and negative ones add to ShortDelta as
            // magnitudes.
            List<IntraCommodDeltaByTier> tiers = periods.GroupBy(d => GetMonthTier(iSpanInfoFactory.SpanExchCode, comb.CombCommodCode, comb.IntraMonthList, d.ContractPeriod))
                .Where(g => g.Key != null).Select(g => new IntraCommodDeltaByTier { Tier = g.Key, LongDelta = g.Sum(d => Math.Max(d.ComboDelta, 0)), ShortDelta = g.Sum(d => Math.Max(-d.ComboDelta, 0)) }).ToList();
            iCombCommod.IntraCommodSprdChrg = 0;
            foreach (IntraCommodSpreadChrg sprdChrg in ConstructSpreadTierChrgList(comb, tiers))
                foreach (decimal side in new decimal[] { 1, -1 }) {
                    // Charges are visited by priority, and each consumes the delta it uses. A
                    // lower-priority charge sees only what is left. Example: TierA long 8 against
                    // TierB short 5 yields 5 spreads and leaves A long 3 and B short 0.
                    decimal spreads = GetSprdDelta(sprdChrg, tiers, side);
                    if (ConsumeSprdDelta(sprdChrg, tiers, side, spreads))
                        iCombCommod.IntraCommodSprdChrg += spreads * sprdChrg.ChargeRate;
                }
        }

        /// <summary>
        /// Construct a IntraCommodDeltaByContractPeriod List from the Intra Commodity Spread Positions
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConstructDeltaByContractPeriod(List<IntraCommodDeltaByContractPeriod> iDeltaByContractPeriod,
                                            string iContractPeriod, decimal iFutPriceScanRange, decimal iPosDelta, decimal iComboDelta) {
            // The first position seen for a contract period creates its entry and fixes
            // FutPriceScanRange. Later positions for the same period only add to the two delta
            // sums.
            IntraCommodDeltaByContractPeriod byPeriod = iDeltaByContractPeriod.Find(d => d.ContractPeriod == iContractPeriod);
            if (byPeriod == null)
                iDeltaByContractPeriod.Add(byPeriod = new IntraCommodDeltaByContractPeriod { ContractPeriod = iContractPeriod, FutPriceScanRange = iFutPriceScanRange });
            byPeriod.PosDelta += iPosDelta;
            byPeriod.ComboDelta += iComboDelta;
        }

        /// <summary>
        /// Handle a specific special case of the "Bottom Line Spread Netting".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComboOrderMaxDeltaTrailS1(SpanInfoFactory iSpanInfoFactory, List<IntraCommodDeltaByContractPeriod> iDeltaByContractPeriod,
                                                            List<SpanPositionData> iSpanPositionList, int iWorstCase) {
            // Futures only, identified by ContractType "F". PosDelta is Qty * Delta, and
            // ComboDelta is the same value scaled by DeltaScale.
            foreach (SpanPositionData p in iSpanPositionList.Where(p => p.ContractType == "F"))
                ConstructDeltaByContractPeriod(iDeltaByContractPeriod, p.ContractPeriod, GetFuturePriceScan(iSpanInfoFactory, p.SpanProductCode), p.Qty * p.Delta, p.Qty * p.Delta * p.DeltaScale);
        }

        /// <summary>
        /// Handle a specific special case of the "Bottom Line Spread Netting".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ComboOrderMaxDeltaTrailS2(SpanInfoFactory iSpanInfoFactory, List<IntraCommodDeltaByContractPeriod> iDeltaByContractPeriod,
                                                            List<SpanPositionData> iSpanPositionList, int iWorstCase) {
            // Every position that is not a future, with the same delta figures as the futures
            // pass.
            foreach (SpanPositionData p in iSpanPositionList.Where(p => p.ContractType != "F"))
                ConstructDeltaByContractPeriod(iDeltaByContractPeriod, p.ContractPeriod, GetFuturePriceScan(iSpanInfoFactory, p.SpanProductCode), p.Qty * p.Delta, p.Qty * p.Delta * p.DeltaScale);
        }

        /// <summary>
        /// Returns the spread delta available for a tier pair; iDeltaSideFactor selects which side
        /// (long or short) is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private decimal GetSprdDelta(IntraCommodSpreadChrg iSprdChrg, List<IntraCommodDeltaByTier> iSprdDeltaList, decimal iDeltaSideFactor) {
            // Both tiers are always found, because ConstructSpreadTierChrgList keeps only charges
            // whose two tiers exist in the list.
            IntraCommodDeltaByTier a = iSprdDeltaList.Find(t => t.Tier == iSprdChrg.TierA), b = iSprdDeltaList.Find(t => t.Tier == iSprdChrg.TierB);
            // Side 1 pairs TierA long with TierB short, and side -1 pairs TierA short with TierB
            // long. The smaller side limits how many spreads can form.
            return iDeltaSideFactor > 0 ? Math.Min(a.LongDelta, b.ShortDelta) : Math.Min(a.ShortDelta, b.LongDelta);
        }

        /// <summary>
        /// Consumes iConsumeDelta from the tier deltas. The result reports whether consumption
        /// succeeded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConsumeSprdDelta(IntraCommodSpreadChrg iSprdChrg, List<IntraCommodDeltaByTier> iSprdDeltaList, decimal iDeltaSideFactor,
                                    decimal iConsumeDelta) {
            // The same pairing is used as in GetSprdDelta, subtracting the consumed amount from
            // both legs. The method always returns true.
            IntraCommodDeltaByTier a = iSprdDeltaList.Find(t => t.Tier == iSprdChrg.TierA), b = iSprdDeltaList.Find(t => t.Tier == iSprdChrg.TierB);
            if (iDeltaSideFactor > 0) {
                a.LongDelta -= iConsumeDelta;
                b.ShortDelta -= iConsumeDelta;
            } else {
                a.ShortDelta -= iConsumeDelta;
                b.LongDelta -= iConsumeDelta;
            }
            return true;
        }

        /// <summary>
        /// GetMonthTier match the contract period with specified intra commodity month tier.
        ///  </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetMonthTier(string iSpanFactoryName, string iCombinedCommodCode, List<IntraCommodMonth> iIntraMonthList, string iContractPeriod) {
            // A tier matches when the period lies within StartPeriod and EndPeriod inclusive,
            // compared character by character. Periods therefore need a common fixed-width form;
            // for example, "10" sorts before "9". If ranges overlap, the first matching month
            // wins.
            IntraCommodMonth month = iIntraMonthList.Find(m => string.CompareOrdinal(iContractPeriod, m.StartPeriod) >= 0 && string.CompareOrdinal(iContractPeriod, m.EndPeriod) <= 0);
            if (month == null)
                return null;
            return month.Tier;
        }

        /// <summary>
        /// Builds the per-tier charge list from the computed deltas: the charges whose tiers are
        /// present, by priority.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<IntraCommodSpreadChrg> ConstructSpreadTierChrgList(CombinedCommodityData iCombCommodity, List<IntraCommodDeltaByTier> iSprdDeltaList) {
            // OrderBy is a stable sort, so charges with equal Priority keep their list order.
            return iCombCommodity.IntraSpreadChrgList.Where(c => iSprdDeltaList.Exists(t => t.Tier == c.TierA) && iSprdDeltaList.Exists(t => t.Tier == c.TierB)).OrderBy(c => c.Priority).ToList();
        }

        /// <summary>
        /// Calculates the Delivery Months Charge
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalDeliveryChrg(AccountData iAccount, SpanInfoFactory iSpanInfoFactory,
                                                        CombinedCommodityContainer iCombCommod, int iWorstCase) {
            // The charge uses the absolute net scaled delta of positions in the delivery period
            // only. Example: Qty 3 and Qty -1 with Delta and DeltaScale 1 give |2| *
            // DeliveryChrgRate.
            iCombCommod.DeliveryChrg = Math.Abs(iCombCommod.SpanPositionList.Where(p => p.ContractPeriod == iCombCommod.CombCommodity.DeliveryPeriod).Sum(p => p.Qty * p.Delta * p.DeltaScale))
                                       * iCombCommod.CombCommodity.DeliveryChrgRate;
        }

        /// <summary>
        /// Takes the number of short option contracts times the minimum rate. Example: option Qty
        /// -3 and -2 give -(-5) = 5, so the result is 5 * ShortOptionMinRate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalShortOptionMin(AccountData iAccount, SpanInfoFactory iSpanInfoFactory,
                                                    CombinedCommodityContainer iCombCommod, int iWorstCase) {
            iCombCommod.ShortOptionMin = -iCombCommod.SpanPositionList.Where(p => p.ContractType != "F" && p.Qty < 0).Sum(p => p.Qty) * iCombCommod.CombCommodity.ShortOptionMinRate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalNetOptionValue(AccountData iAccount, SpanInfoFactory iSpanInfoFactory,
                                                      CombinedCommodityContainer iCombCommod, int iWorstCase) {
            // Long options add value and short options subtract it. Futures contribute zero
            // through GetOptionValue.
            iCombCommod.NetOptionValue = iCombCommod.SpanPositionList.Sum(p => p.Qty * GetOptionValue(iSpanInfoFactory, p.SpanExchCode, p.SpanProductCode, p.ContractType, p.Price));
        }

        /// <summary>
        /// Receives ContractType as iPriceType, so futures ("F") are worth zero and other positions
        /// are worth Price times the product's value factor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private decimal GetOptionValue(SpanInfoFactory iSpanInfoFactory, 
                                            string iSpanExchCode, string iSpanProductCode, string iPriceType, decimal iPriceValue) {
            if (iPriceType == "F")
                return 0;
            return iPriceValue * iSpanInfoFactory.ValueFactorList[iSpanProductCode];
        }

        /// <summary>
        /// Inter-commodity counterpart of GetSprdDelta; iDeltaSelector and iWorseCaseNo pick which
        /// delta figure is read across all combined commodities.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private decimal GetSprdCrDelta(string iSpandSourceId, InterCommodSpreadCredit iSprdCr,
                                    List<CombinedCommodityContainer> iCombCommodList, decimal iDeltaSideFactor, 
                                    int iDeltaSelector, int iWorseCaseNo) {
            // For each leg, the signed RemainDelta is turned to the credit's direction, clamped at
            // zero and divided by the leg ratio. The minimum over legs is the number of spread
            // units. Example: ratios [1, -2], RemainDelta 6 and -10, side 1 give 6 and 5, so the
            // result is 5.
            return iSprdCr.LegDeltaRatio.Select((ratio, i) => {
                CombinedCommodityContainer leg = GetLegContainer(iSpandSourceId, iSprdCr, iCombCommodList, i);
                // A missing leg yields 0, so the minimum becomes 0 and ConsumeSprdCrDelta does
                // nothing.
                return leg == null ? 0 : Math.Max(0, leg.RemainDelta * iDeltaSideFactor * Math.Sign(ratio)) / Math.Abs(ratio);
            }).DefaultIfEmpty(0).Min();
        }

        /// <summary>
        /// Consumes iConsumeDelta across the combined commodity list for each credit leg.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConsumeSprdCrDelta(string iSpandSourceId, InterCommodSpreadCredit iSprdCr,
                                    List<CombinedCommodityContainer> iCombCommodList, decimal iDeltaSideFactor, int iDeltaSelector,
                                    int iWorseCaseNo, decimal iConsumeDelta) {
            // The loop runs only when iConsumeDelta is positive, which also keeps missing legs,
            // and their null containers, from being touched.
            for (int i = 0; i < iSprdCr.LegDeltaRatio.Count && iConsumeDelta > 0; i++) {
                CombinedCommodityContainer leg = GetLegContainer(iSpandSourceId, iSprdCr, iCombCommodList, i);
                // Continuing the example: leg 0 goes from 6 to 6 - 5 * 1 = 1, and leg 1 goes from
                // -10 to -10 - 5 * -2 = 0.
                leg.RemainDelta -= iDeltaSideFactor * iConsumeDelta * iSprdCr.LegDeltaRatio[i];
                // The credit accumulates with +=, using units times the absolute ratio, the leg's
                // WeightedPriceRisk and the credit rate.
                leg.InterCommodSprdCredit += iConsumeDelta * Math.Abs(iSprdCr.LegDeltaRatio[i]) * leg.WeightedPriceRisk * iSprdCr.CreditRate;
            }
            return true;
        }
		
        /// <summary>
        /// A product without a price scan entry gets 0, which removes its periods from the
        /// WeightedPriceRisk numerator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private decimal GetFuturePriceScan(SpanInfoFactory iSpanInfoFactory, string iSpanProductCode) {
            if (!iSpanInfoFactory.PriceScanList.ContainsKey(iSpanProductCode))
                return 0;
            return iSpanInfoFactory.PriceScanList[iSpanProductCode];
        }

        /// <summary>
        /// Returns the first container matching the source id and the leg's exchange and combined
        /// commodity, or null if none matches.
        /// </summary>
        private CombinedCommodityContainer GetLegContainer(string iSpandSourceId, InterCommodSpreadCredit iSprdCr, List<CombinedCommodityContainer> iCombCommodList, int iLeg) {
            return iCombCommodList.FirstOrDefault(c => c.CombCommodity.SpanSourceId == iSpandSourceId && c.CombCommodity.SpanExchCode == iSprdCr.LegExchCode[iLeg] && c.CombCommodity.CombCommodCode == iSprdCr.LegCombCommod[iLeg]);
        }
    }
}
