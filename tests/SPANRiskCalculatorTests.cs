using System;
using System.Collections.Generic;
using lib.span.DataEntity;
using lib.span.RiskControl;
using lib.span.SpanInfo;
using Xunit;

public class SPANRiskCalculatorTests
{
    static readonly AccountData Account = new AccountData { AccountId = "A1" };

    static CombinedCommodityContainer Margin(String iExch, String iComb, params SpanPositionData[] iPositions)
    {
        SpanInfoFactory factory = SpanInfoController.Instance.GetSpanInfoFactory(iExch);
        CombinedCommodityContainer container = new CombinedCommodityContainer { CombCommodity = factory.CombCommodList[iComb] };
        container.SpanPositionList.AddRange(iPositions);
        return new SPANRiskCalculator().CalculateSPANMargin(Account, factory, container, SpanInfoController.ScanRiskArrayNum);
    }

    static SpanPositionData Pos(String iProduct, String iType, String iPeriod, decimal iQty, String iOptionPeriod = "", decimal iStrike = 0)
    {
        return new SpanPositionData { SpanProductCode = iProduct, ContractType = iType, ContractPeriod = iPeriod, OptionPeriod = iOptionPeriod, Strike = iStrike, Qty = iQty };
    }

    public SPANRiskCalculatorTests()
    {
        SpanInfoControllerTests.LoadSamples();
    }

    [Fact]
    public void ScanRiskIsTheWorstLossOfEachSideAndUnknownSeriesAreLeftOut()
    {
        CombinedCommodityContainer c = Margin("CME", "ES", Pos("ES", "F", "202703", 1), Pos("ES", "F", "209912", 1));
        Assert.Equal(3000m, c.ScanRisk);
        Assert.Single(c.SpanPositionList);
        Assert.Equal(2500m, Margin("CME", "ES", Pos("ES", "F", "202703", -1)).ScanRisk);
    }

    [Fact]
    public void SpreadBetweenTwoTiersIsCharged()
    {
        CombinedCommodityContainer c = Margin("CME", "ES", Pos("ES", "F", "202703", 1), Pos("ES", "F", "202706", -1));
        Assert.Equal(new[] { 250m, 200m, 100m, 0m }, new[] { c.ScanRisk, c.IntraCommodSprdChrg, c.DeliveryChrg, c.RemainDelta });
    }

    [Fact]
    public void ShortOptionGetsDeliveryChargeMinimumAndValue()
    {
        CombinedCommodityContainer c = Margin("CME", "ES", Pos("ESO", "C", "202703", -1, "202703", 4500));
        Assert.Equal(new[] { 1800m, 50m, 250m, -2500m }, new[] { c.ScanRisk, c.DeliveryChrg, c.ShortOptionMin, c.NetOptionValue });
        c = Margin("LIF", "R", Pos("RO", "C", "202703", -1, "202703", 9500));
        Assert.Equal(new[] { 700m, 25m, 100m, -1000m }, new[] { c.ScanRisk, c.DeliveryChrg, c.ShortOptionMin, c.NetOptionValue });
    }

    [Fact]
    public void InterCommodityCreditAndRequirement()
    {
        CombinedCommodityContainer es = Margin("CME", "ES", Pos("ES", "F", "202703", 1)), nq = Margin("CME", "NQ", Pos("NQ", "F", "202703", -1));
        SPANRiskCalculator calculator = new SPANRiskCalculator();
        calculator.CalculateInterCommodSpreadCredit(Account, new List<CombinedCommodityContainer> { es, nq });
        calculator.CalSpanRequirement(Account, es, SpanInfoController.ScanRiskArrayNum, 1.5);
        calculator.CalSpanRequirement(Account, nq, SpanInfoController.ScanRiskArrayNum, 1.5);
        Assert.Equal(new[] { 1500m, 2000m, 0m, 0m }, new[] { es.InterCommodSprdCredit, nq.InterCommodSprdCredit, es.RemainDelta, nq.RemainDelta });
        Assert.Equal(new[] { 2400m, 3000m }, new[] { es.SpanRequirement, nq.SpanRequirement });
    }
}
