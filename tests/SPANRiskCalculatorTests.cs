using System;
using System.Collections.Generic;
using lib.span.DataEntity;
using lib.span.RiskControl;
using lib.span.SpanInfo;
using Xunit;

public class SPANRiskCalculatorTests
{
    static readonly AccountData Account = new AccountData { AccountId = "A1" };

    /// <summary>Positions as product|type|period|option period|strike|quantity.</summary>
    static CombinedCommodityContainer Margin(String iExch, String iComb, params String[] iPositions)
    {
        SpanInfoFactory factory = SpanInfoTests.LoadSamples().GetSpanInfoFactory(iExch);
        CombinedCommodityContainer container = new CombinedCommodityContainer { CombCommodity = factory.CombCommodList[iComb] };
        foreach (String[] f in Array.ConvertAll(iPositions, p => p.Split('|')))
            container.SpanPositionList.Add(new SpanPositionData { SpanProductCode = f[0], ContractType = f[1], ContractPeriod = f[2], OptionPeriod = f[3],
                                                                  Strike = decimal.Parse(f[4]), Qty = decimal.Parse(f[5]) });
        return new SPANRiskCalculator().CalculateSPANMargin(Account, factory, container, SpanInfoController.ScanRiskArrayNum);
    }

    [Fact]
    public void ScanRiskAndTierSpreadLeaveUnknownSeriesOut()
    {
        CombinedCommodityContainer c = Margin("CME", "ES", "ES|F|202703||0|1", "ES|F|202706||0|-1", "ES|F|209912||0|1");
        Assert.Equal(new[] { 250m, 200m, 100m, 2, 2500m }, new[] { c.ScanRisk, c.IntraCommodSprdChrg, c.DeliveryChrg, c.SpanPositionList.Count,
            Margin("CME", "ES", "ES|F|202703||0|-1").ScanRisk });
    }

    [Fact]
    public void ShortOptionsGetDeliveryChargeMinimumAndValue()
    {
        CombinedCommodityContainer c = Margin("CME", "ES", "ESO|C|202703|202703|4500|-1"), london = Margin("LIF", "R", "RO|C|202703|202703|9500|-1");
        Assert.Equal(new[] { 1800m, 50m, 250m, -2500m, 700m, 25m, 100m, -1000m }, new[] { c.ScanRisk, c.DeliveryChrg, c.ShortOptionMin, c.NetOptionValue,
            london.ScanRisk, london.DeliveryChrg, london.ShortOptionMin, london.NetOptionValue });
    }

    [Fact]
    public void InterCommodityCreditAndRequirement()
    {
        CombinedCommodityContainer es = Margin("CME", "ES", "ES|F|202703||0|1"), nq = Margin("CME", "NQ", "NQ|F|202703||0|-1");
        SPANRiskCalculator calculator = new SPANRiskCalculator();
        calculator.CalculateInterCommodSpreadCredit(Account, new List<CombinedCommodityContainer> { es, nq });
        calculator.CalSpanRequirement(Account, es, SpanInfoController.ScanRiskArrayNum, 1.5);
        Assert.Equal(new[] { 3000m, 1500m, 2000m, 2400m }, new[] { es.ScanRisk, es.InterCommodSprdCredit, nq.InterCommodSprdCredit, es.SpanRequirement });
    }
}
