using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.IO;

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
        /// Used as the key meaning every record rather than one source.
        /// </summary>
        private const String AllRecords     = ".";
        #endregion

        #region member variables
        /// <summary>
        /// Public and mutable, so any caller can change the scan-risk array length for the whole
        /// process. Code that sizes or indexes scan-risk arrays by this number must read it after
        /// any such change.
        /// </summary>
        public static int ScanRiskArrayNum  = 16;

        private const String DbConnection   = "SDRiskDataEntity";
        /// <summary>
        /// Static, so it is shared by every SpanInfoController instance, including ones made
        /// through the public constructor.
        /// </summary>
        private static Boolean DataLoaded   = false;

        /// <summary>An singleton/static class member to refer to this controller's self instance</summary>
        private static readonly SpanInfoController controller = new SpanInfoController();
        /// <summary>
        /// This is the base currency that currency rates are expressed against. It is static, so
        /// one value applies to the whole process.
        /// </summary>
        private static string BaseCCY       = "HKD";

        /// <summary>
        /// The SortedDictionary fields keep their keys in ordinal-free default string order, so
        /// enumeration is sorted by key rather than by insertion.
        /// </summary>
        private SortedDictionary<String, RSK_SPAN_CTRL> spanCtrlCache;
        private SortedDictionary<String, SpanInfoFactory> spanFactoryCache;
        /// <summary>
        /// Created at construction, so it is never null, like the other caches.
        /// </summary>
        private Dictionary<String, DataRow> storedSpan = new Dictionary<String, DataRow>();

        /// <summary>
        /// Public fields, so callers can replace or change these caches directly, outside any
        /// locking done through ctrlLockObj.
        /// </summary>
        public Dictionary<String, SortedList<String, InterCommodSpreadCredit>> InterCommodCreditCache;
        public SortedDictionary<string, CCYRate> AllCcyRateCache;

        private List<RSK_ORGMAST_CTRL> orgMastList;
        private List<RSK_SPAN_EXCH_INFO> exchInfoList;
        private List<RSK_SPAN_CTRL> spanCtrlList;
        /// <summary>
        /// Assigned by the constructor, before anything locks on it.
        /// </summary>
        private Object ctrlLockObj;

        private SP6_Exchange_Details_Rec20 m_ExchangeDtlsObj;

        private SP6_CombinedContractDlt_30 m_CombinedContractDtlsObj;
        private SP6_ContractDtls_Rec40 m_ContractDtlsObj;
        private SP6_ContractExpiryDtls_Rec50 m_ContractExpiryDtlsObj;

        #endregion
        

        
        #region constructor

        /// <summary>Constructs a new controller to get and book RSK span tables. </summary>
        public SpanInfoController()
        {
            spanCtrlCache           = new SortedDictionary<String, RSK_SPAN_CTRL>();
            spanFactoryCache        = new SortedDictionary<String, SpanInfoFactory>();
            InterCommodCreditCache  = new Dictionary<String, SortedList<String, InterCommodSpreadCredit>>();
            AllCcyRateCache         = new SortedDictionary<String, CCYRate>();
            orgMastList             = new List<RSK_ORGMAST_CTRL>();
            exchInfoList            = new List<RSK_SPAN_EXCH_INFO>();
            spanCtrlList            = new List<RSK_SPAN_CTRL>();
            ctrlLockObj             = new Object();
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
        /// iUserId names who requested the reload.
        /// </summary>
        public void ReloadAllSpanFiles(string iUserId)
        {
        }

        /// <summary>
        /// iSpanSourceId selects a single control entry, in the same way as the key of
        /// spanCtrlCache.
        /// </summary>
        public void ReloadSpanFile(string iUserId, string iSpanSourceId)
        {
        }

        public  RSK_SPAN_CTRL GetRskSpanCtrl(String iSpanSourceId)
        {
            return null;
        }

        public List<RSK_SPAN_CTRL> GetRskSpanCtrlList()
        {
            return null;
        }

        public  List<String> GetSpanDataAvailableExchange()
        {
            return null;
        }

        public List<Object> GetSpanDataCombinedCommodity(String iExchange, String iCombinedCommodity)
        {
            return null;
        }

        public List<Object> GetSpanDataCommodity(String iExchange, String iCommodity)
        {
            return null;
        }

        public List<Object> GetSpanDataScanRisk(String iExchange, String iKey)
        {
            return null;
        }

        public  SpanInfoFactory GetSpanInfoFactory(String iSpanExchange)
        {
            return null;
        }

        /// <summary>
        /// The combined commodity code is checked within one source and one exchange. The same code
        /// under another exchange is a separate entry.
        /// </summary>
        public Boolean IsExistedInterCommodSprdCr(String iSpanSourceId, String iSpanExchange, String iCombinedCommodCode)
        {
            return true;
        }

        public String GetSpanExchCode(String iExchangeCode)
        {
            return null;
        }

        public String GetSpanProductCode(String iExchange, String iProductCode)
        {
            return null;
        }

        public String GetSpanCombCommodCode(String iExchange, String iSpanProductCode)
        {
            return null;
        }

        #endregion
        #region factory methods

        private void ReadAllSpanFiles()
        {
        }

        private Boolean ReadSpanFile(RSK_SPAN_CTRL iSpanCtrl)
        {
            return true;
        }

        /// <summary>
        /// This overload is reached by source id, while the other overload takes the control entry
        /// itself.
        /// </summary>
        private Boolean ReadSpanFile(String iSpanSourceId)
        {
            return true;
        }

        private Int32 ReloadRskSpanCtrl(String iCacheKey)
        {
            return 0;
        }

        private Boolean ReadSpanFileToDB(RSK_SPAN_CTRL iSpanCtrl)
        {
            return true;
        }

        private void ReConstructCCYPair(String fromCCY)
        {
        }

        private Boolean CtrlBuildRec6(String iSpanSourceId, List<RSK_SPAN_REC6> iRec6List)
        {
            return true;
        }

        private Boolean CtrlBuildRec14(String iSpanSourceId, List<RSK_SPAN_REC14> iRec14List)
        {
            return true;
        }

        /// <summary>
        /// Truncate all RSK tables
        /// </summary>
        private Int32 TruncateAllRskTables()
        {
            return 0;
        }
        
        #endregion       
    
        #region Support Methods

        /// <summary>
        /// The result for an empty array is decimal zero, because new decimal() is zero.
        /// </summary>
        public decimal GetMaxDecimalValue(decimal[] aValues)
        {
            return new decimal();
        }

        public void SetSpanCtrlList(List<RSK_SPAN_CTRL> aList)
        {
        }

        public void SetOrgMastList(List<RSK_ORGMAST_CTRL> aList)
        {
        }

        public void SetExchSpanInfoList(List<RSK_SPAN_EXCH_INFO> aList)
        {
        }

        /// <summary>
        /// Both streams are supplied and owned by the caller, so this method does not close them.
        /// </summary>
        public void StreamCopy(Stream input, Stream output)
        {
        }

        public void FenmezoConstructSpanInfoData(DataTable a_span_info, DataTable a_span_intraspread, DataTable a_span_intraspread_param, double a_span_multiplier)
        {
        }        

        public void FenmezoConstructInterCommodSprdCredit(DataTable a_intercom_sprd_crdit)
        {
        }

        public void PelvodexConstructRefPrice(DataTable a_ref_price)
        {
        }

        public void FenmezoConstructCCY(DataTable a_ccy)
        {
        }

        
        public bool IsContainSPANItem(string a_product_id)
        {
            return true;
        }
                

        /// <summary>
        /// Changes BaseCCY for every instance, because the field is static.
        /// </summary>
        public void SetBaseCCY(string a_baseCCY)
        {            
        }

        /// <summary>
        /// Takes three file paths: the risk control file, the organisation master file and the
        /// exchange info file.
        /// </summary>
        public void ConstructAllSpanInfo(String a_RiskContrlPath, String a_OrganMastPath, String a_SpanExchInfoPath)
        {
        }
        
        public void ClearAllSpanInfo()
        {
        }
        #endregion
    }
}
