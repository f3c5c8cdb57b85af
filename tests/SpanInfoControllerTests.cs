using System;
using System.IO;
using System.Linq;
using lib.span.DataEntity;
using lib.span.SpanInfo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SpanInfoControllerTests
{
    /// <summary>The sample files, loaded as a caller loads them.</summary>
    public static SpanInfoController LoadSamples()
    {
        SpanInfoController ctrl = SpanInfoController.Instance;
        ctrl.ClearAllSpanInfo();
        ctrl.ConstructAllSpanInfo("data/ctrl.xml", "data/orgmast.xml", "data/exchinfo.xml");
        return ctrl;
    }

    [Fact]
    public void BothSampleFilesLoadScaledIntoTheirFactories()
    {
        SpanInfoController ctrl = LoadSamples();
        Assert.Equal(new[] { "CME", "LIF" }, ctrl.GetSpanDataAvailableExchange());
        SpanInfoFactory cme = ctrl.GetSpanInfoFactory("CME"), lif = ctrl.GetSpanInfoFactory("LIF");
        SpanPositionData nq = cme.SeriesList.Values.Single(s => s.SpanProductCode == "NQ");
        Assert.Equal(new decimal[] { 4000, 20000, 4000 }, new[] { nq.ScanRisk[2], nq.Price, cme.PriceScanList["NQ"] });
        Assert.Equal(new decimal[] { 4500, 3000, 250, 100 }, new[] { cme.SeriesList["ES|F|202703||0"].Price, cme.PriceScanList["ES"],
            cme.CombCommodList["ES"].ShortOptionMinRate, cme.CombCommodList["ES"].DeliveryChrgRate });
        SpanPositionData call = lif.SeriesList["RO|C|202703|202703|9500"];
        Assert.Equal(new decimal[] { 40, 0.5m, -700, 2000 }, new[] { call.Price, call.Delta, call.ScanRisk[1], lif.PriceScanList["R"] });
        Assert.Equal(new[] { "01", "02" }, lif.CombCommodList["S"].IntraMonthList.Select(m => m.Tier));
    }

    [Fact]
    public void LookUpsFindCodesAndGiveNothingForUnknownOnes()
    {
        SpanInfoController ctrl = LoadSamples();
        Assert.Equal("CME", ctrl.GetSpanExchCode("XCME"));
        Assert.Equal("ESO", ctrl.GetSpanProductCode("XCME", "ESC"));
        Assert.Equal("ES", ctrl.GetSpanCombCommodCode("CME", "ESO"));
        Assert.Null(ctrl.GetSpanCombCommodCode("CME", "ZZ"));
        Assert.Null(ctrl.GetRskSpanCtrl("ZZ"));
        Assert.Empty(ctrl.GetSpanDataCommodity("ZZ", "ES"));
        Assert.Equal(7, ctrl.GetSpanDataCombinedCommodity("LIF", "R").Count);
        Assert.Equal(2, ctrl.GetSpanDataScanRisk("CME", "ES").Count);
        Assert.True(ctrl.IsExistedInterCommodSprdCr("CME", "CME", "NQ"));
        Assert.False(ctrl.IsExistedInterCommodSprdCr("LIF", "CME", "NQ"));
    }

    [Fact]
    public void CurrencyPairsAreBuiltAgainstTheBaseCurrency()
    {
        SpanInfoController ctrl = LoadSamples();
        Assert.Equal(10m, ctrl.AllCcyRateCache["EURHKD"].Rate);
        Assert.Equal(0.1m, ctrl.AllCcyRateCache["HKDEUR"].Rate);
        Assert.Equal(0.125m, ctrl.AllCcyRateCache["HKDUSD"].Rate);
        ctrl.SetBaseCCY("USD");
        Assert.Equal(0.125m, ctrl.AllCcyRateCache["HKDUSD"].Rate);
        Assert.Equal(1.25m, ctrl.AllCcyRateCache["GBPUSD"].Rate);
        ctrl.SetBaseCCY("HKD");
    }

    [Fact]
    public void SupportHelpers()
    {
        SpanInfoController ctrl = SpanInfoController.Instance;
        Assert.Equal(0m, ctrl.GetMaxDecimalValue(new decimal[0]));
        Assert.Equal(3m, ctrl.GetMaxDecimalValue(new decimal[] { -5, 3, -1 }));
        MemoryStream output = new MemoryStream();
        ctrl.StreamCopy(new MemoryStream(new byte[] { 1, 2, 3 }), output);
        Assert.Equal(new byte[] { 1, 2, 3 }, output.ToArray());
    }
}
