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
    public void SpanRulesOfAPortfolioAcrossTwoCombinedCommodities()
    {
        CombinedCommodityContainer es = Margin("CME", "ES", "ES|F|202703||0|1", "ES|F|202706||0|-1", "ESO|C|202703|202703|4500|-1", "ES|F|209912||0|1"),
                                   nq = Margin("CME", "NQ", "NQ|F|202703||0|1"), london = Margin("LIF", "R", "RO|C|202703|202703|9500|-1");
        SPANRiskCalculator calculator = new SPANRiskCalculator();
        calculator.CalculateInterCommodSpreadCredit(Account, new List<CombinedCommodityContainer> { es, nq });
        calculator.CalSpanRequirement(Account, es, SpanInfoController.ScanRiskArrayNum, 1.5);
        Assert.Equal(new[] { 3, 1950m, 100m, 50m, 250m, -2500m, 750m, 1000m, 4525m, 700m, 25m, 100m, -1000m }, new[] { es.SpanPositionList.Count, es.ScanRisk,
            es.IntraCommodSprdChrg, es.DeliveryChrg, es.ShortOptionMin, es.NetOptionValue, es.InterCommodSprdCredit, nq.InterCommodSprdCredit, es.SpanRequirement,
            london.ScanRisk, london.DeliveryChrg, london.ShortOptionMin, london.NetOptionValue });
    }
}
