/*
 * Keeps SPAN risk data in memory per exchange, loaded either from fixed-width SPAN files named by
 * a control list or from DataTables. ReadRecords turns each file line into a record by reflection
 * on SpanDataReader. ReadSpanFile then walks those records in file order, carrying the current
 * exchange factory, combined commodity, contract and expiry from one record to the next, so each
 * parent record must come before its children. Parsed records can also be written to database
 * tables through EntityStore, and currency rates are completed to and from the base currency
 * wherever a path exists. The control list must be set before any load reads files, and the lock
 * is taken only by the two reload methods.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

using lib.common.database;
using lib.common.exception;
using lib.span.DataEntity;
using lib.common;
using System.Windows.Forms;

namespace lib.span.SpanInfo
{
    /// <summary>
    /// Singleton class to control the clearing of the RskSpan Tables.
    /// </summary>
    public class SpanInfoController
    {
        #region Constants
        /// <summary>
        /// ReloadRskSpanCtrl takes this cache key to mean every control entry rather than one
        /// source id.
        /// </summary>
        private const String AllRecords     = ".";
        #endregion

        #region member variables
        public static int ScanRiskArrayNum  = 16;

        private const String DbConnection   = "SDRiskDataEntity";
        /// <summary>
        /// This flag is static, so every instance shares it. GetSpanInfoFactory loads all files on
        /// first use while it is false, and ClearAllSpanInfo sets it back.
        /// </summary>
        private static Boolean DataLoaded   = false;

        /// <summary>An singleton/static class member to refer to this controller's self instance</summary>
        private static readonly SpanInfoController controller = new SpanInfoController();
        /// <summary>
        /// SetBaseCCY completes rate pairs against this currency. Each SetBaseCCY call replaces it,
        /// and it is static, so every instance shares it.
        /// </summary>
        private static string BaseCCY       = "HKD";

        /// <summary>
        /// Holds control entries by SPAN_SOURCE_ID, filled from spanCtrlList by ReloadRskSpanCtrl.
        /// Loads iterate this cache, not the list.
        /// </summary>
        private SortedDictionary<String, RSK_SPAN_CTRL> spanCtrlCache;
        /// <summary>
        /// Holds one factory per exchange code, taken from REC1 or REC20 records or the
        /// SPAN_EXCH_CODE column. It is sorted, so GetSpanDataAvailableExchange lists codes in
        /// order.
        /// </summary>
        private SortedDictionary<String, SpanInfoFactory> spanFactoryCache;
        /// <summary>
        /// Created at construction, so it is never null, like the other caches.
        /// </summary>
        private Dictionary<String, DataRow> storedSpan = new Dictionary<String, DataRow>();

        /// <summary>
        /// Holds credits per source id, each keyed by its priority as four digits so every
        /// SortedList runs in priority order.
        /// </summary>
        public Dictionary<String, SortedList<String, InterCommodSpreadCredit>> InterCommodCreditCache;
        /// <summary>
        /// Rates are keyed by their from and to codes joined, such as "USDHKD", and a later rate
        /// for the same pair replaces the earlier one.
        /// </summary>
        public SortedDictionary<string, CCYRate> AllCcyRateCache;

        /// <summary>
        /// Set by SetOrgMastList and read by GetSpanExchCode.
        /// </summary>
        private List<RSK_ORGMAST_CTRL> orgMastList;
        /// <summary>
        /// Set by SetExchSpanInfoList and read by GetSpanProductCode.
        /// </summary>
        private List<RSK_SPAN_EXCH_INFO> exchInfoList;
        /// <summary>
        /// The source of control entries for every load, replaced whole by SetSpanCtrlList.
        /// </summary>
        private List<RSK_SPAN_CTRL> spanCtrlList;
        /// <summary>
        /// Assigned by the constructor, before anything locks on it.
        /// </summary>
        private Object ctrlLockObj;

        /// <summary>
        /// This field and the three below hold the last REC20, REC30, REC40 and REC50 seen by
        /// ReadSpanFile. Later records take their combined commodity, contract and expiry from
        /// them, and they are not reset between files.
        /// </summary>
        private SP6_Exchange_Details_Rec20 m_ExchangeDtlsObj;

        private SP6_CombinedContractDlt_30 m_CombinedContractDtlsObj;
        private SP6_ContractDtls_Rec40 m_ContractDtlsObj;
        private SP6_ContractExpiryDtls_Rec50 m_ContractExpiryDtlsObj;

        #endregion
        

        
        #region constructor

        /// <summary>Constructs a new controller to get and book RSK span tables. </summary>
        public SpanInfoController()
        {
            spanCtrlCache = new SortedDictionary<String, RSK_SPAN_CTRL>();
            spanFactoryCache = new SortedDictionary<String, SpanInfoFactory>();
            InterCommodCreditCache = new Dictionary<String, SortedList<String, InterCommodSpreadCredit>>();
            AllCcyRateCache = new SortedDictionary<String, CCYRate>();
            orgMastList = new List<RSK_ORGMAST_CTRL>();
            exchInfoList = new List<RSK_SPAN_EXCH_INFO>();
            spanCtrlList = new List<RSK_SPAN_CTRL>();
            ctrlLockObj = new Object();
        }
        #endregion

        #region singleton access method

        /// <summary>Gets the single instance of this controller.</summary>
        public static SpanInfoController Instance
        {
            get
            {
                return controller;
            }
        }
        #endregion

        #region singleton public methods

        /// <summary>
        /// Runs entirely under the lock in three steps: empty the tables, parse every file into the
        /// caches, then read each file a second time and insert it. A file that fails to read is
        /// logged and left out of both.
        /// </summary>
        public void ReloadAllSpanFiles(string iUserId)
        {
            lock (ctrlLockObj)
            {
                Logger.WriteInfo("ReloadAllSpanFiles requested by " + iUserId);
                TruncateAllRskTables();
                ReadAllSpanFiles();
                foreach (RSK_SPAN_CTRL ctrl in spanCtrlCache.Values)
                    ReadSpanFileToDB(ctrl);
            }
        }

        /// <summary>
        /// ReloadRskSpanCtrl drops the cached entry before looking it up again, so an id no longer
        /// in the control list is removed and nothing else happens. Otherwise the source's rows are
        /// deleted and reinserted, its records are parsed into the caches, and base currency pairs
        /// are rebuilt to take in any new rates.
        /// </summary>
        public void ReloadSpanFile(string iUserId, string iSpanSourceId)
        {
            lock (ctrlLockObj)
            {
                Logger.WriteInfo("ReloadSpanFile " + iSpanSourceId + " requested by " + iUserId);
                if (ReloadRskSpanCtrl(iSpanSourceId) == 0)
                {
                    Logger.WriteError("Unknown SPAN source " + iSpanSourceId);
                    return;
                }
                DeleteRskRows(iSpanSourceId);
                ReadSpanFileToDB(spanCtrlCache[iSpanSourceId]);
                ReadSpanFile(iSpanSourceId);
                SetBaseCCY(BaseCCY);
            }
        }

        /// <summary>
        /// Returns null for an unknown id and reads the cache without loading.
        /// </summary>
        public  RSK_SPAN_CTRL GetRskSpanCtrl(String iSpanSourceId)
        {
            if (!spanCtrlCache.ContainsKey(iSpanSourceId))
                return null;
            return spanCtrlCache[iSpanSourceId];
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the cache.
        /// </summary>
        public List<RSK_SPAN_CTRL> GetRskSpanCtrlList()
        {
            return new List<RSK_SPAN_CTRL>(spanCtrlCache.Values);
        }

        public  List<String> GetSpanDataAvailableExchange()
        {
            return new List<String>(spanFactoryCache.Keys);
        }

        /// <summary>
        /// An unknown exchange gives an empty list, never null.
        /// </summary>
        public List<Object> GetSpanDataCombinedCommodity(String iExchange, String iCombinedCommodity)
        {
            return GetSpanData(GetSpanInfoFactory(iExchange)?.CombRecordList, iCombinedCommodity);
        }

        public List<Object> GetSpanDataCommodity(String iExchange, String iCommodity)
        {
            return GetSpanData(GetSpanInfoFactory(iExchange)?.RecordList, iCommodity);
        }

        /// <summary>
        /// When the key exists, the cached list itself is returned, so adding to it changes the
        /// cache. Otherwise a fresh empty list is returned.
        /// </summary>
        private List<Object> GetSpanData(Dictionary<String, List<Object>> iRecordList, String iKey)
        {
            return iRecordList != null && iRecordList.ContainsKey(iKey) ? iRecordList[iKey] : new List<Object>();
        }

        /// <summary>
        /// Scans every series of the exchange and keeps those whose product code equals iKey; an
        /// unknown exchange gives an empty list.
        /// </summary>
        public List<Object> GetSpanDataScanRisk(String iExchange, String iKey)
        {
            SpanInfoFactory factory = GetSpanInfoFactory(iExchange);
            if (factory == null)
                return new List<Object>();
            return factory.SeriesList.Values.Where(s => s.SpanProductCode == iKey).ToList<Object>();
        }

        /// <summary>
        /// Loads all files on the first call while DataLoaded is false, which needs the control
        /// list to be set already. Returns null for an exchange that no file or table supplied.
        /// </summary>
        public  SpanInfoFactory GetSpanInfoFactory(String iSpanExchange)
        {
            if (!DataLoaded)
                ReadAllSpanFiles();
            if (!spanFactoryCache.ContainsKey(iSpanExchange))
                return null;
            return spanFactoryCache[iSpanExchange];
        }

        /// <summary>
        /// LegExchCode and LegCombCommod are read as parallel lists, and a leg matches only when
        /// both values at the same index match. A credit with exchange X at leg 0 and commodity C
        /// at leg 1 does not count for (X, C).
        /// </summary>
        public Boolean IsExistedInterCommodSprdCr(String iSpanSourceId, String iSpanExchange, String iCombinedCommodCode)
        {
            return InterCommodCreditCache.ContainsKey(iSpanSourceId) && InterCommodCreditCache[iSpanSourceId].Values.Any(c =>
                c.LegExchCode.Where((exch, i) => exch == iSpanExchange && c.LegCombCommod[i] == iCombinedCommodCode).Any());
        }

        /// <summary>
        /// Returns the first matching mapping or null, and ignores later duplicates.
        /// </summary>
        public String GetSpanExchCode(String iExchangeCode)
        {
            return orgMastList.Where(o => o.EXCH_CODE == iExchangeCode).Select(o => o.SPAN_EXCH_CODE).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first entry matching both exchange and product, or null.
        /// </summary>
        public String GetSpanProductCode(String iExchange, String iProductCode)
        {
            return exchInfoList.Where(e => e.EXCH_CODE == iExchange && e.PROD_CODE == iProductCode).Select(e => e.SPAN_PROD_CODE).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the exchange is unknown or when no REC2, REC40 or span info row mapped
        /// the product to a combined commodity.
        /// </summary>
        public String GetSpanCombCommodCode(String iExchange, String iSpanProductCode)
        {
            SpanInfoFactory factory = GetSpanInfoFactory(iExchange);
            if (factory == null || !factory.ProductList.ContainsKey(iSpanProductCode))
                return null;
            return factory.ProductList[iSpanProductCode].CombCommodCode;
        }

        #endregion
        #region factory methods

        /// <summary>
        /// Rebuilds the control cache from the whole list and parses every file. Base currency
        /// pairs are rebuilt once at the end, so rates from all files can be combined.
        /// </summary>
        private void ReadAllSpanFiles()
        {
            ReloadRskSpanCtrl(AllRecords);
            foreach (RSK_SPAN_CTRL ctrl in spanCtrlCache.Values)
                ReadSpanFile(ctrl);
            SetBaseCCY(BaseCCY);
            DataLoaded = true;
        }

        /// <summary>
        /// Returns false only when the file could not be read. State carries across records:
        /// factory, comb and rec81 are the latest exchange, combined commodity and REC81, and the
        /// three scale tables belong to this file. For each record, key and combKey decide which
        /// code the raw record is filed under and whether it goes to RecordList or CombRecordList.
        /// </summary>
        private Boolean ReadSpanFile(RSK_SPAN_CTRL iSpanCtrl)
        {
            List<RSK_SPAN_REC> records = ReadRecords(iSpanCtrl);
            if (records == null)
                return false;
            SpanInfoFactory factory = null;
            CombinedCommodityData comb = null;
            RSK_SPAN_REC81 rec81 = null;
            // Each scale is a power of ten from a decimal location, so a location of 2 gives 0.01.
            // riskScale comes from REC2, priceScale from RECP and deltaScale from RECB, all keyed
            // by product code.
            Dictionary<String, decimal> riskScale = new Dictionary<String, decimal>(), priceScale = new Dictionary<String, decimal>(), deltaScale = new Dictionary<String, decimal>();
            foreach (RSK_SPAN_REC rec in records)
            {
                String key = null, combKey = null;
                SpanPositionData series = null;
                switch (rec)
                {
                    // Every currency rate record goes into the shared rate cache and is not filed
                    // under a key.
                    case CCYRate r:
                        AllCcyRateCache[r.FromCCY + r.ToCCY] = r;
                        break;
                    // Updates the current combined commodity and files the record under the code
                    // of the last REC30, so a REC30 must come before it.
                    case RSK_SPAN_REC33 r:
                        comb.DeliveryPeriod = r.DELIVERY_PERIOD;
                        comb.DeliveryChrgRate = r.DELIVERY_CHRG_RATE;
                        combKey = m_CombinedContractDtlsObj.COMB_COMMOD_CODE;
                        break;
                    // Builds a series from the last REC40 contract and REC50 expiry. A blank
                    // put/call marks a future, with type "F" and no option period. Price is
                    // divided by the tick denominator, so 12800 with a denominator of 32 becomes
                    // 400.
                    case RSK_SPAN_REC60 r:
                        String period = m_ContractExpiryDtlsObj.EXPIRY_PERIOD;
                        series = new SpanPositionData { SpanExchCode = factory.SpanExchCode, SpanProductCode = key = m_ContractDtlsObj.CONTRACT_CODE, ContractType = r.PUT_CALL == "" ? "F" : r.PUT_CALL,
                            ContractPeriod = period, OptionPeriod = r.PUT_CALL == "" ? "" : period, Strike = r.STRIKE, ScanRisk = r.RISK_ARRAY.ToArray(),
                            Delta = r.DELTA, DeltaScale = 1, Price = r.PRICE / m_ContractDtlsObj.TICK_DENOMINATOR };
                        break;
                    // A new factory replaces any earlier one for the same exchange, and all
                    // following records attach to it.
                    case RSK_SPAN_REC1 r:
                        factory = spanFactoryCache[r.EXCH_ACRONYM] = new SpanInfoFactory(r.EXCH_ACRONYM);
                        break;
                    case RSK_SPAN_REC20 r:
                        m_ExchangeDtlsObj = r;
                        factory = spanFactoryCache[r.EXCH_CODE] = new SpanInfoFactory(r.EXCH_CODE);
                        break;
                    // A settlement location of 2 gives a price scale of 0.01. This scale and the
                    // value factor must exist before the product's RECB and REC82, which look them
                    // up.
                    case RSK_SPAN_RECP r:
                        priceScale[key = r.PROD_CODE] = (decimal)Math.Pow(10, -(double)r.SETTLE_DEC_LOC);
                        factory.ValueFactorList[key] = r.VALUE_FACTOR;
                        break;
                    // Starts a new combined commodity, points each listed product at it and
                    // records each product's risk scale; location 3 gives 0.001.
                    case RSK_SPAN_REC2 r:
                        comb = NewCombCommodity(factory, r.SPAN_SOURCE_ID, combKey = r.COMB_COMMOD_CODE);
                        for (int i = 0; i < r.PROD_CODE.Count; i++)
                        {
                            factory.ProductList[r.PROD_CODE[i]] = comb;
                            riskScale[r.PROD_CODE[i]] = (decimal)Math.Pow(10, -(double)r.RISK_DEC_LOC[i]);
                        }
                        break;
                    // Adds the month tiers to a combined commodity that REC2 or REC30 must already
                    // have created, or the lookup throws.
                    case RSK_SPAN_REC3 r:
                        factory.CombCommodList[combKey = r.COMB_COMMOD_CODE ?? m_CombinedContractDtlsObj.COMB_COMMOD_CODE].IntraMonthList.AddRange(r.MONTH_TIERS);
                        break;
                    // Makes an existing combined commodity current and overwrites its delivery and
                    // short option minimum rates.
                    case RSK_SPAN_REC4 r:
                        comb = factory.CombCommodList[combKey = r.COMB_COMMOD_CODE];
                        comb.DeliveryPeriod = r.DELIVERY_PERIOD;
                        comb.DeliveryChrgRate = r.DELIVERY_CHRG_RATE;
                        comb.ShortOptionMinRate = r.SOM_RATE;
                        break;
                    // Adds the spread charge to its combined commodity, which must already exist.
                    case RSK_SPAN_RECC r:
                        factory.CombCommodList[combKey = r.COMB_COMMOD_CODE ?? m_CombinedContractDtlsObj.COMB_COMMOD_CODE].IntraSpreadChrgList.Add(r);
                        break;
                    // Price scan is raw scan times price scale times value factor, so 250 × 0.01 ×
                    // 50 gives 125.
                    case RSK_SPAN_RECB r:
                        factory.PriceScanList[key = r.PROD_CODE] = r.PRICE_SCAN * priceScale[key] * factory.ValueFactorList[key];
                        deltaScale[key] = r.DELTA_SCALE;
                        break;
                    // This case must stay above the REC81 case, since a REC82 also matches REC81.
                    // The series joins the preceding REC81's nine risk values with this record's
                    // seven, sixteen in all, each multiplied by the product's risk scale, so a
                    // REC81 must come first.
                    case RSK_SPAN_REC82 r:
                        series = new SpanPositionData { SpanExchCode = factory.SpanExchCode, SpanProductCode = key = r.PROD_CODE, ContractType = r.PUT_CALL == "" ? "F" : r.PUT_CALL, ContractPeriod = r.FUT_PERIOD,
                            OptionPeriod = r.OPT_PERIOD, Strike = r.STRIKE, ScanRisk = rec81.RISK_ARRAY.Concat(r.RISK_ARRAY).Select(v => v * riskScale[key]).ToArray(),
                            Delta = r.DELTA, DeltaScale = deltaScale[key], Price = r.PRICE * priceScale[key] };
                        break;
                    // Held only until the REC82 that completes it.
                    case RSK_SPAN_REC81 r:
                        rec81 = r;
                        key = r.PROD_CODE;
                        break;
                    // Starts a combined commodity and is kept as context for REC33, REC40 and the
                    // records after them.
                    case RSK_SPAN_REC30 r:
                        m_CombinedContractDtlsObj = r;
                        comb = NewCombCommodity(factory, r.SPAN_SOURCE_ID, combKey = r.COMB_COMMOD_CODE);
                        comb.ShortOptionMinRate = r.SOM_RATE;
                        break;
                    // Maps the contract to the current combined commodity. The value factor is
                    // tick value over minimum fluctuation, e.g. 12.5 / 0.5 = 25, and the scan
                    // range is multiplied by it, so 40 gives 1000.
                    case RSK_SPAN_REC40 r:
                        m_ContractDtlsObj = r;
                        factory.ProductList[key = r.CONTRACT_CODE] = comb;
                        factory.ValueFactorList[key] = r.TICK_VALUE / r.MIN_FLUCTUATION;
                        factory.PriceScanList[key] = r.SCAN_RANGE * factory.ValueFactorList[key];
                        break;
                    // Files the expiry record under its contract code.
                    case RSK_SPAN_REC50 r:
                        m_ContractExpiryDtlsObj = r;
                        key = m_ContractDtlsObj.CONTRACT_CODE;
                        break;
                }
                // A later series with the same key replaces the earlier one.
                if (series != null)
                    factory.SeriesList[series.SeriesKey] = series;
                // A record that set combKey goes to CombRecordList, and the rest go to RecordList.
                // The filing key is key when set, else combKey. Records that set neither, such as
                // the header and currency rates, are not filed.
                Dictionary<String, List<Object>> list = combKey == null ? factory?.RecordList : factory.CombRecordList;
                if ((key = key ?? combKey) != null)
                    (list.ContainsKey(key) ? list[key] : list[key] = new List<Object>()).Add(rec);
            }
            // Inter-commodity credits are added after the loop, REC6 first, and each replaces any
            // credit with the same priority for this source.
            CtrlBuildRec6(iSpanCtrl.SPAN_SOURCE_ID, records.OfType<RSK_SPAN_REC6>().ToList());
            CtrlBuildRec14(iSpanCtrl.SPAN_SOURCE_ID, records.OfType<RSK_SPAN_REC14>().ToList());
            return true;
        }

        /// <summary>
        /// Returns false when the id has no cached control entry.
        /// </summary>
        private Boolean ReadSpanFile(String iSpanSourceId)
        {
            RSK_SPAN_CTRL ctrl = GetRskSpanCtrl(iSpanSourceId);
            return ctrl != null && ReadSpanFile(ctrl);
        }

        /// <summary>
        /// Clears the whole cache for AllRecords, or drops one id, then re-adds matching entries
        /// from spanCtrlList. The count returned is the number matched, so 0 means an unknown id.
        /// Duplicates count separately, though the last one wins in the cache.
        /// </summary>
        private Int32 ReloadRskSpanCtrl(String iCacheKey)
        {
            if (iCacheKey == AllRecords)
                spanCtrlCache.Clear();
            else
                spanCtrlCache.Remove(iCacheKey);
            List<RSK_SPAN_CTRL> entries = spanCtrlList.FindAll(c => iCacheKey == AllRecords || c.SPAN_SOURCE_ID == iCacheKey);
            entries.ForEach(c => spanCtrlCache[c.SPAN_SOURCE_ID] = c);
            return entries.Count;
        }

        /// <summary>
        /// Reads the file again apart from the caches and inserts every record, header included.
        /// Returns false when the file could not be read.
        /// </summary>
        private Boolean ReadSpanFileToDB(RSK_SPAN_CTRL iSpanCtrl)
        {
            List<RSK_SPAN_REC> records = ReadRecords(iSpanCtrl);
            if (records != null)
                new EntityStore(DbConnection).Insert(records);
            return records != null;
        }

        /// <summary>
        /// Finds a rate from fromCCY to the base: the direct pair, else the inverse of the reverse
        /// pair, else a chain through another currency. For example, EURUSD 1.1 and USDHKD 7.8 give
        /// 8.58. Existing entries are kept and only missing directions are added; with no path the
        /// rate is 0 and nothing changes.
        /// </summary>
        private void ReConstructCCYPair(String fromCCY)
        {
            CCYRate direct, inverse, leg = null;
            AllCcyRateCache.TryGetValue(fromCCY + BaseCCY, out direct);
            AllCcyRateCache.TryGetValue(BaseCCY + fromCCY, out inverse);
            // leg is set inside the predicate, and FirstOrDefault stops at the first match, so leg
            // holds that match's onward rate.
            CCYRate first = AllCcyRateCache.Values.FirstOrDefault(r => r.FromCCY == fromCCY && AllCcyRateCache.TryGetValue(r.ToCCY + BaseCCY, out leg));
            // For the inverse case, HKDUSD 0.128 gives 1/0.128 = 7.8125.
            decimal rate = direct != null ? direct.Rate : inverse != null ? 1 / inverse.Rate : first != null ? first.Rate * leg.Rate : 0;
            if (rate == 0)
                return;
            AllCcyRateCache[fromCCY + BaseCCY] = direct ?? new CCYRate { FromCCY = fromCCY, ToCCY = BaseCCY, Rate = rate };
            AllCcyRateCache[BaseCCY + fromCCY] = inverse ?? new CCYRate { FromCCY = BaseCCY, ToCCY = fromCCY, Rate = 1 / rate };
        }

        /// <summary>
        /// Adds credits in list order and always returns true.
        /// </summary>
        private Boolean CtrlBuildRec6(String iSpanSourceId, List<RSK_SPAN_REC6> iRec6List)
        {
            foreach (RSK_SPAN_REC6 rec in iRec6List)
                AddInterCommodCredit(iSpanSourceId, rec);
            return true;
        }

        private Boolean CtrlBuildRec14(String iSpanSourceId, List<RSK_SPAN_REC14> iRec14List)
        {
            foreach (RSK_SPAN_REC14 rec in iRec14List)
                AddInterCommodCredit(iSpanSourceId, rec);
            return true;
        }

        /// <summary>
        /// Truncate all RSK tables
        /// </summary>
        private Int32 TruncateAllRskTables()
        {
            return DeleteRskRows(null);
        }
        

        /// <summary>
        /// The first line is always parsed as the header by GetRec0, whatever its code, and it
        /// supplies the format. Each later line goes by reflection to the public SpanDataReader
        /// method named GetRec plus its first two characters trimmed, so "81" calls GetRec81 and "B
        /// " calls GetRecB. Lines with no such method, blank ones included, are skipped.
        /// </summary>
        private static List<RSK_SPAN_REC> ReadRecords(RSK_SPAN_CTRL iSpanCtrl)
        {
            String format = null;
            List<RSK_SPAN_REC> records = new List<RSK_SPAN_REC>();
            try
            {
                foreach (String line in File.ReadLines(iSpanCtrl.SPAN_FILE_PATH))
                {
                    MethodInfo getRec = typeof(SpanDataReader).GetMethod("GetRec" + line.PadRight(2).Substring(0, 2).Trim());
                    if (format == null)
                        records.Add(SpanDataReader.GetRec0(iSpanCtrl, line, out format));
                    else if (getRec != null)
                        records.Add((RSK_SPAN_REC)getRec.Invoke(null, new Object[] { iSpanCtrl, line, format }));
                }
            }
            catch (Exception e)
            {
                // Any failure, including parse errors wrapped by Invoke, throws away the partial
                // list and returns null. GetBaseException gives the innermost message, and an
                // empty file returns an empty list.
                Logger.WriteError("Cannot read SPAN file " + iSpanCtrl.SPAN_FILE_PATH + ": " + e.GetBaseException().Message);
                return null;
            }
            return records;
        }

        /// <summary>
        /// Deserializes an XML list of T. Errors are not caught and reach the caller.
        /// </summary>
        private static List<T> ReadControlFile<T>(String iPath)
        {
            using (Stream stream = File.OpenRead(iPath))
                return (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(stream);
        }

        /// <summary>
        /// Creates and registers a combined commodity, replacing any existing one with the same
        /// code in the factory.
        /// </summary>
        private static CombinedCommodityData NewCombCommodity(SpanInfoFactory iFactory, String iSpanSourceId, String iCode)
        {
            return iFactory.CombCommodList[iCode] = new CombinedCommodityData { SpanSourceId = iSpanSourceId, SpanExchCode = iFactory.SpanExchCode, CombCommodCode = iCode };
        }

        /// <summary>
        /// A DBNull cell becomes an empty string.
        /// </summary>
        private static String Text(DataRow iRow, String iColumn)
        {
            return Convert.ToString(iRow[iColumn], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Uses invariant culture; a DBNull cell throws rather than giving 0.
        /// </summary>
        private static decimal Number(DataRow iRow, String iColumn)
        {
            return Convert.ToDecimal(iRow[iColumn], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Leaves scan risk unset for the caller and fixes delta scale at 1.
        /// </summary>
        private static SpanPositionData RowToSeries(DataRow iRow)
        {
            return new SpanPositionData { SpanExchCode = Text(iRow, "SPAN_EXCH_CODE"), SpanProductCode = Text(iRow, "SPAN_PROD_CODE"), ContractType = Text(iRow, "CONTRACT_TYPE"),
                ContractPeriod = Text(iRow, "CONTRACT_PERIOD"), OptionPeriod = Text(iRow, "OPTION_PERIOD"), Strike = Number(iRow, "STRIKE"),
                Delta = Number(iRow, "DELTA"), DeltaScale = 1, Price = Number(iRow, "PRICE") };
        }

        /// <summary>
        /// Priority is truncated to an integer and padded to four digits, so 7 becomes "0007" and
        /// string order matches numeric order up to 9999. A credit with an existing priority
        /// replaces the old one.
        /// </summary>
        private void AddInterCommodCredit(String iSpanSourceId, InterCommodSpreadCredit iCredit)
        {
            if (!InterCommodCreditCache.ContainsKey(iSpanSourceId))
                InterCommodCreditCache[iSpanSourceId] = new SortedList<String, InterCommodSpreadCredit>();
            InterCommodCreditCache[iSpanSourceId][((Int32)iCredit.Priority).ToString("D4")] = iCredit;
        }

        /// <summary>
        /// Deletes from every type in the record assembly whose name starts with RSK_SPAN_REC,
        /// apart from the base type, and sums the counts EntityStore reports.
        /// </summary>
        private static Int32 DeleteRskRows(String iSpanSourceId)
        {
            EntityStore store = new EntityStore(DbConnection);
            return typeof(RSK_SPAN_REC).Assembly.GetTypes().Where(t => t.Name.StartsWith("RSK_SPAN_REC") && t != typeof(RSK_SPAN_REC)).Sum(t => store.Delete(t, iSpanSourceId));
        }

        #endregion       
    
        #region Support Methods

        /// <summary>
        /// An empty array gives 0 instead of the exception Max would throw.
        /// </summary>
        public decimal GetMaxDecimalValue(decimal[] aValues)
        {
            if (aValues.Length == 0)
                return new decimal();
            return aValues.Max();
        }

        /// <summary>
        /// This setter and the two below replace the reference; caches change only at the next
        /// load.
        /// </summary>
        public void SetSpanCtrlList(List<RSK_SPAN_CTRL> aList)
        {
            spanCtrlList = aList;
        }

        public void SetOrgMastList(List<RSK_ORGMAST_CTRL> aList)
        {
            orgMastList = aList;
        }

        public void SetExchSpanInfoList(List<RSK_SPAN_EXCH_INFO> aList)
        {
            exchInfoList = aList;
        }

        public void StreamCopy(Stream input, Stream output)
        {
            input.CopyTo(output);
        }

        /// <summary>
        /// Builds the same caches from tables instead of files. The multiplier scales each price
        /// scan and every scan risk value, factories and combined commodities are created when
        /// first seen, and each row is kept by PRODUCT_ID for PelvodexConstructRefPrice. The two
        /// spread tables are read afterwards and throw if their exchange or combined commodity was
        /// not in a_span_info.
        /// </summary>
        public void FenmezoConstructSpanInfoData(DataTable a_span_info, DataTable a_span_intraspread, DataTable a_span_intraspread_param, double a_span_multiplier)
        {
            decimal multiplier = (decimal)a_span_multiplier;
            foreach (DataRow row in a_span_info.Rows)
            {
                SpanPositionData series = RowToSeries(row);
                String prod = series.SpanProductCode, code = Text(row, "COMB_COMMOD_CODE");
                if (!spanFactoryCache.ContainsKey(series.SpanExchCode))
                    spanFactoryCache[series.SpanExchCode] = new SpanInfoFactory(series.SpanExchCode);
                SpanInfoFactory factory = spanFactoryCache[series.SpanExchCode];
                CombinedCommodityData comb = factory.CombCommodList.ContainsKey(code) ? factory.CombCommodList[code] : NewCombCommodity(factory, Text(row, "SPAN_SOURCE_ID"), code);
                comb.ShortOptionMinRate = Number(row, "SOM_RATE");
                factory.ProductList[prod] = comb;
                factory.ValueFactorList[prod] = Number(row, "VALUE_FACTOR");
                factory.PriceScanList[prod] = Number(row, "PRICE_SCAN") * multiplier;
                // SCAN_RISK is comma separated, so "1.5,-2" with multiplier 2 gives [3, -4]. An
                // empty cell splits into one empty string and Parse throws.
                series.ScanRisk = Text(row, "SCAN_RISK").Split(',').Select(v => decimal.Parse(v, CultureInfo.InvariantCulture) * multiplier).ToArray();
                factory.SeriesList[series.SeriesKey] = series;
                storedSpan[Text(row, "PRODUCT_ID")] = row;
            }
            foreach (DataRow row in a_span_intraspread.Rows)
                spanFactoryCache[Text(row, "SPAN_EXCH_CODE")].CombCommodList[Text(row, "COMB_COMMOD_CODE")].IntraSpreadChrgList.Add(new IntraCommodSpreadChrg
                    { Priority = Number(row, "PRIORITY"), TierA = Text(row, "TIER_A"), TierB = Text(row, "TIER_B"), ChargeRate = Number(row, "CHARGE_RATE") });
            foreach (DataRow row in a_span_intraspread_param.Rows)
                spanFactoryCache[Text(row, "SPAN_EXCH_CODE")].CombCommodList[Text(row, "COMB_COMMOD_CODE")].IntraMonthList.Add(new IntraCommodMonth
                    { Tier = Text(row, "TIER"), StartPeriod = Text(row, "START_PERIOD"), EndPeriod = Text(row, "END_PERIOD") });
        }        

        /// <summary>
        /// Rows with the same source id and priority form one credit, with one leg per row in row
        /// order. Priority and credit rate come from the group's first row.
        /// </summary>
        public void FenmezoConstructInterCommodSprdCredit(DataTable a_intercom_sprd_crdit)
        {
            foreach (IGrouping<String, DataRow> legs in a_intercom_sprd_crdit.Rows.Cast<DataRow>().GroupBy(r => Text(r, "SPAN_SOURCE_ID") + "|" + Text(r, "PRIORITY")))
            {
                InterCommodSpreadCredit credit = new InterCommodSpreadCredit { Priority = Number(legs.First(), "PRIORITY"), CreditRate = Number(legs.First(), "CREDIT_RATE") };
                foreach (DataRow leg in legs)
                    credit.AddLeg(Text(leg, "LEG_EXCH_CODE"), Text(leg, "LEG_COMB_COMMOD"), Number(leg, "LEG_DELTA_RATIO"));
                AddInterCommodCredit(Text(legs.First(), "SPAN_SOURCE_ID"), credit);
            }
        }

        /// <summary>
        /// Only touches products stored by FenmezoConstructSpanInfoData. The series key is rebuilt
        /// from the stored row to find the cached series, whose price is overwritten, so that
        /// series must still be in its factory.
        /// </summary>
        public void PelvodexConstructRefPrice(DataTable a_ref_price)
        {
            foreach (DataRow row in a_ref_price.Rows)
                if (storedSpan.ContainsKey(Text(row, "PRODUCT_ID")))
                {
                    SpanPositionData series = RowToSeries(storedSpan[Text(row, "PRODUCT_ID")]);
                    spanFactoryCache[series.SpanExchCode].SeriesList[series.SeriesKey].Price = Number(row, "REF_PRICE");
                }
        }

        /// <summary>
        /// Adds or replaces each rate, then rebuilds the base pairs.
        /// </summary>
        public void FenmezoConstructCCY(DataTable a_ccy)
        {
            foreach (DataRow row in a_ccy.Rows)
                AllCcyRateCache[Text(row, "FROM_CCY") + Text(row, "TO_CCY")] = new CCYRate { FromCCY = Text(row, "FROM_CCY"), ToCCY = Text(row, "TO_CCY"), Rate = Number(row, "RATE") };
            SetBaseCCY(BaseCCY);
        }

        
        /// <summary>
        /// Returns true only for products loaded through FenmezoConstructSpanInfoData.
        /// </summary>
        public bool IsContainSPANItem(string a_product_id)
        {
            return storedSpan.ContainsKey(a_product_id);
        }
                

        public void SetBaseCCY(string a_baseCCY)
        {
            BaseCCY = a_baseCCY;
            // ToList snapshots the currencies first, because ReConstructCCYPair adds rates to the
            // cache during the loop and enumerating the live cache would throw. Pairs against an
            // earlier base stay in the cache.
            foreach (String ccy in AllCcyRateCache.Values.SelectMany(r => new[] { r.FromCCY, r.ToCCY }).Distinct().ToList())
                ReConstructCCYPair(ccy);
        }

        /// <summary>
        /// Control entries must be set before ReadAllSpanFiles, which parses the files they list.
        /// Any XML error stops the load before any file is read.
        /// </summary>
        public void ConstructAllSpanInfo(String a_RiskContrlPath, String a_OrganMastPath, String a_SpanExchInfoPath)
        {
            SetSpanCtrlList(ReadControlFile<RSK_SPAN_CTRL>(a_RiskContrlPath));
            SetOrgMastList(ReadControlFile<RSK_ORGMAST_CTRL>(a_OrganMastPath));
            SetExchSpanInfoList(ReadControlFile<RSK_SPAN_EXCH_INFO>(a_SpanExchInfoPath));
            ReadAllSpanFiles();
        }
        
        /// <summary>
        /// Empties the caches and resets DataLoaded, so the next GetSpanInfoFactory reloads. The
        /// control lists, base currency and last-record fields are kept.
        /// </summary>
        public void ClearAllSpanInfo()
        {
            spanCtrlCache.Clear();
            spanFactoryCache.Clear();
            InterCommodCreditCache.Clear();
            AllCcyRateCache.Clear();
            storedSpan.Clear();
            DataLoaded = false;
        }
        #endregion
    }
}
