using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Net;
using System.Collections.Specialized;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using log4net;
using System.Diagnostics;
using System.Threading;

namespace DataCabinetOnlineSDK {
    public class DcoAccess
    {
        /// <summary>
        /// property for logging (write log in Main method)
        /// </summary>
        private static readonly ILog logger = log4net.LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// SDK version
        /// </summary>
        private const string SDKVer = "1.0.0.1";

        /// <summary>
        /// Parameter name of Tenant ID
        /// </summary>
        private const string TENANT_ID = "tenantID";
        /// <summary>
        /// Parameter name of Login Name
        /// </summary>
        private const string LOGIN_NAME = "loginName";
        /// <summary>
        /// Parameter name of Password
        /// </summary>
        private const string PASSWORD = "password";
        /// <summary>
        /// Parameter name of SDK version
        /// </summary>
        private const string APPVER = "apiVersion";

        /// <summary>
        /// Parameter name of Device ID
        /// </summary>
        private const string DEVICE_ID = "deviceID";
        /// <summary>
        /// Parameter name of Vendor key
        /// </summary>
        private const string VENDOR_KEY = "vendorKey";

        /// <summary>
        /// Paramter Name of Session ID
        /// </summary>
        private const string SESSION_ID = "sessionID";
        /// <summary>
        /// Parameter name of Check Administrator
        /// </summary>
        private const string CHECK_ADMIN = "isAdministrator";
        /// <summary>
        /// Parameter name of auto log-out timer( minute ) 
        /// </summary>
        private const string INTERVAL = "interval";
        /// <summary>
        /// Parameter name of Queue count 
        /// </summary>
        private const string MAX_QUEUE = "maxQueue";

        /// <summary>
        /// REST URI(must be changed when deployed to production)
        /// </summary>
        private const string DEF_URI = "https://cabinet.example:443/sa/a/cabinet/rest/";
        /// <summary>
        /// URI for the server maintenance information
        /// </summary>
        private const string DEF_SRVINFO_URI = "https://cabinet.example:443/service_info/service.xml";

        /// <summary>
        /// REST post method
        /// </summary>
        private const string M_POST = "POST";
        /// <summary>
        /// REST get method
        /// </summary>
        private const string M_GET = "GET";
        /// <summary>
        /// Response Body of REST
        /// </summary>
        private const string RESPONS = "";

        /// <summary>
        /// REST login uri
        /// </summary>
        private const string LOGIN = "login";
        /// <summary>
        /// REST login user uri
        /// </summary>
        private const string LOGIN_USER = "loginUser";
        /// <summary>
        /// REST logout method
        /// </summary>
        private const string LOGOUT = "logout";

        /// <summary>
        /// REST get meta data uri
        /// </summary>
        private const string METADATA = "metadata";
        /// <summary>
        /// user name by login user
        /// </summary>
        private const string USER_NAME = "userName";

        /// <summary>
        /// Paramter Name of Path
        /// </summary>
        private const string PATH = "path";
        /// <summary>
        /// Paramter Name of Order
        /// </summary>
        private const string ORDER = "order";
        /// <summary>
        /// Paramter Name of Name
        /// </summary>
        private const string NAME = "name";
        /// <summary>
        /// Paramter Name of update
        /// </summary>
        private const string UPDATE = "update";

        /// <summary>
        /// parameter name of print 
        /// </summary>
        private const string PRN_INFO = "printInfo";
        /// <summary>
        /// parameter name of net print
        /// </summary>
        private const string NET_PRN = "netprint";
        /// <summary>
        /// parameter name of read only
        /// </summary>
        private const string READONLY = "readOnly";
        /// <summary>
        /// parameter name of delete user
        /// </summary>
        private const string DELETEUSER = "deleteUser";
        /// <summary>
        /// parameter name of shared folder
        /// </summary>
        private const string SHARED_FOLDER = "inSharedFolder";
        /// <summary>
        /// parameter name of update date time
        /// </summary>
        private const string UPDATE_TIME = "updateDateTime";
        /// <summary>
        /// parameter name of regist date time
        /// </summary>
        private const string REGIST_TIME = "registDataTime";
        /// <summary>
        /// parameter name of registrant
        /// </summary>
        private const string REGIST = "registrant";
        /// <summary>
        /// paramter name of folder flag
        /// </summary>
        private const string IS_FOLDER = "isFolder";

        /// <summary>
        /// REST download file method
        /// </summary>
        private const string DL_FILE = "DownloadFile";
        /// <summary>
        /// REST download thumbnail method
        /// </summary>
        private const string DL_THUMBNAIL = "Downloadthumbnail";

        /// <summary>
        /// Parameter name of thumbnail size
        /// </summary>
        private const string SIZE = "size";
        /// <summary>
        /// Value of thumbnail size
        /// </summary>
        private const string SIZE_L = "L";
        /// <summary>
        /// Value of thumbnail size
        /// </summary>
        private const string SIZE_M = "M";
        /// <summary>
        /// Value of thumbnail size
        /// </summary>
        private const string SIZE_S = "S";

        /// <summary>
        /// move method
        /// </summary>
        private const string FROM = "from";
        /// <summary>
        /// move method
        /// </summary>
        private const string TO = "to";
        /// <summary>
        /// move method
        /// </summary>
        private const string MOVE = "move";

        /// <summary>
        /// maintenance method
        /// </summary>
        private const string MAINTENANCE = "service_info/service.xml";

        /// <summary>
        /// capacity method
        /// </summary>
        private const string CAPACITY = "capacity";

        /// <summary>
        /// capacity
        /// </summary>
        private const string USED = "used";
        

        /// <summary>
        /// result info path
        /// </summary>
        private const string RESULT_INFO = "/response/result/info";
        /// <summary>
        /// info list path
        /// </summary>
        private const string CHILDINFOLIST = "childInfoList/info";

        /// <summary>
        /// path of dot
        /// </summary>
        private const string DOT = ".";
        /// <summary>
        /// path of parent
        /// </summary>
        private const string ROOT = "//";
        /// <summary>
        /// Path split
        /// </summary>
        private const string XML_DIR = "/";
        /// <summary>
        /// path of ret Code
        /// </summary>
        private const string RETCODE = ROOT+"retCode";       

        /// <summary>
        /// DCO system DateTime format
        /// </summary>
        private const string DATETIME_FORMAT = "yyyy/MM/dd HH:mm:ss";

        /// <summary>
        /// code
        /// </summary>
        private const string BOUNDARY_CODE1 = "--";

        /// <summary>
        /// default Posted filename
        /// </summary>
        private const string DEF_FILENAME = "registFile";
        /// <summary>
        /// Post file info
        /// </summary>
        private const string CT_OCTET = "application/octet-stream";

        /// <summary>
        /// namespace
        /// </summary>
        private const string ns = "http://service.cabinet.example/";

        /// <summary>
        /// to limit log writing
        /// </summary>
        private const int LOG_LENGTH = 1024;

        /// <summary>
        /// sessionID of RESTful session control
        /// </summary>
        private string sessionId;

        /// <summary>
        /// Member variable of Response property
        /// </summary>
        private string response_body;

        /// <summary>
        /// web client for REST access
        /// </summary>
        private WebClientEx wc = new WebClientEx();

        /// <summary>
        /// folder list for the first one
        /// </summary>
        private List<Folder> folderList = new List<Folder>();

        /// <summary>
        /// order of acquisition information
        /// </summary>
        private Order order = Order.NU;

        private Uri baseUrl;

        private CookieContainer cookie = new CookieContainer();
        private int progressPercentage;
        private long totalBytesToReceive;
        private long bytesReceived;
        private DcoResponse.ResCode retCode;
        private DcoUser user;
        private ProxyEx proxy;
        private DcoTenant tenant = new DcoTenant();
        private XmlDocument mainteDoc;
        /// <summary>
        /// object for lock
        /// </summary>
        private object syncObject = new object();

        private string sdkVersion;

        public bool CancelFlag { get; set; }

        public DcoUser User
        {
            get { return user; }
            set { user = value; }
        }

        public string Response
        {
            get { return response_body; }
            set { response_body = value; }
        }

        public List<Folder> FolderList
        {
            get { return folderList; }
            set { folderList = value; }
        }

        public ProxyEx Proxy
        {
            get { return proxy; }
            set
            {
                // The ProxyEx created here is overwritten on the next line, so the value given
                // always wins, including null. A null proxy leaves the WebClient's own proxy
                // setting in place.
                if (proxy == null)
                {
                    proxy = new ProxyEx(true);
                }
                proxy = value;
            }
        }

        public int ProgressPercentage
        {
            get { return progressPercentage; }
            set { progressPercentage = value; }
        }

        public long TotalBytesToReceive
        {
            get { return totalBytesToReceive; }
            set { totalBytesToReceive = value; }
        }

        public long BytesReceived
        {
            get { return bytesReceived; }
            set { bytesReceived = value; }
        }

        public XmlDocument MainteDoc
        {
            get { return mainteDoc; }
            set { mainteDoc = value; }
        }

        public DcoTenant Tenant
        {
            get { return tenant; }
            set { tenant = value; }
        }

        /// <summary>
        /// Constructior of DcoAccess
        /// </summary>
        public DcoAccess()
            : this(new DcoUser())
        {
            // do nothing
        }

        /// <summary>
        /// Constructior of DcoAccess
        /// </summary>
        /// <param name="aTenantID">TenanitID</param>
        /// <param name="aUserID">userID( login name )</param>
        /// <param name="aPassword">password</param>
        public DcoAccess(string aTenantID, string aUserID, string aPassword)
            : this(new DcoUser(aTenantID, aUserID, aPassword))
        {
            // do nothing
        }

        /// <summary>
        /// Constructior of DcoAccess
        /// </summary>
        /// <param name="user">DcoUser Object</param>
        public DcoAccess(DcoUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException();
            }
            this.user = user;
            setUri(DEF_URI);
            mainteDoc = null;
            setVer(SDKVer);
            setWebClientData();
        }

        private void setWebClientData()
        {
            wc.CookieContainer = cookie;
            wc.DownloadFileCompleted += wcFileCompleted;
            wc.DownloadProgressChanged += wcDownloadProgressChanged;
        }

        /// <summary>
        /// Parameter of REST Url
        /// </summary>
        /// <param name="uri">Rest Uri</param>
        public void setUri(string uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException();
            }
            // The old Uri is simply replaced, so resetting it to null first has no effect. Every
            // later request uses the new base as a prefix, so it must end with "/", as the default
            // does.
            if (baseUrl != null)
            {
                baseUrl = null;
            }
            baseUrl = new Uri(uri);
        }

        /// <summary>
        /// set the run version
        /// </summary>
        /// <param name="ver">version set by user</param>
        public void setVer(string ver)
        {
            if (ver == null)
            {
                throw new ArgumentNullException();
            }
            try
            {
                // The ProductVersion of the SDK assembly takes priority, and the version passed in
                // is used only if that lookup fails or gives null. So setVer usually has no effect
                // on what is sent at login.
                FileVersionInfo ver_info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                if (ver_info.ProductVersion != null)
                {
                    sdkVersion = ver_info.ProductVersion;
                }
                else
                {
                    sdkVersion = ver;
                }
            }
            catch (Exception e)
            {
                sdkVersion = ver;
            }
        }

        public DcoResponse.ResCode Login(DcoUser user)
        {
            this.user = user;
            return Login();
        }

        /// <summary>
        /// to Login.
        /// </summary>
        /// <returns></returns>
        public DcoResponse.ResCode Login()
        {
            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;
            lock (syncObject)
            {
                logger.Info(MethodBase.GetCurrentMethod().Name + ":START");

                NameValueCollection nvc = new NameValueCollection();

                nvc.Add(TENANT_ID, user.TenantID);
                nvc.Add(LOGIN_NAME, user.UserID);
                nvc.Add(PASSWORD, user.Password);
                nvc.Add(APPVER, sdkVersion);
                nvc.Add(DEVICE_ID, user.sDeviceID);
                nvc.Add(VENDOR_KEY, user.sVendorKey);

                XmlDocument loginDoc = new XmlDocument();
                try
                {
                    // The proxy is applied to wc only during Login. Other calls on the same wc rely on
                    // it still being set, while UploadFiles applies the proxy to each request it
                    // creates.
                    if (proxy != null)
                    {
                        if (proxy.UseSystemProxy)
                        {
                            wc.Proxy = WebRequest.GetSystemWebProxy();
                        }
                        else
                        {
                            wc.Proxy = proxy;
                        }
                    }
                    retCode = restRequest(Method.POST, baseUrl + LOGIN, nvc, loginDoc);
                    if (retCode == DcoResponse.ResCode.SUCCESS)
                    {
                        // The session ID kept here is sent explicitly by Logout, Delete, Download and
                        // Upload. Other calls rely only on the cookies in the shared CookieContainer.
                        sessionId = getNodeInnerText(loginDoc, ROOT, SESSION_ID);
                        user.IsAdministrator = getNodeInnerData2bool(loginDoc, ROOT, CHECK_ADMIN);
                        user.interval = getNodeInnerData2UInt64(loginDoc, ROOT, INTERVAL);
                        user.queueCount = getNodeInnerData2UInt64(loginDoc, ROOT, MAX_QUEUE);
                    }
                }
                catch (System.Net.WebException e)
                {
                    retCode = DcoResponse.ResCode.E_CONNECTION;
                }
                // occur internal error
                catch (Exception e)
                {
                    retCode = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    // Every operation disposes the shared WebClient when it finishes, and the next
                    // operation still uses the same instance. The cookie container and event handlers
                    // stay attached.
                    wc.Dispose();
                    logger.Info(MethodBase.GetCurrentMethod().Name + ":END,  retCode = " + retCode);
                }
            }
            return retCode;
        }

        /// <summary>
        /// Login user.
        /// </summary>
        /// <returns></returns>
        public DcoResponse.ResCode LoginUser()
        {
            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;

            lock (syncObject)
            {
                logger.Info(MethodBase.GetCurrentMethod().Name + ":START");

                NameValueCollection nvc = new NameValueCollection();

                XmlDocument loginUser = new XmlDocument();
                try
                {
                    retCode = restRequest(Method.GET, baseUrl + LOGIN_USER, nvc, loginUser);
                    if (retCode == DcoResponse.ResCode.SUCCESS)
                    {
                        user.UserName = getNodeInnerText(loginUser, ROOT, USER_NAME);
                        user.IsAdministrator = getNodeInnerData2bool(loginUser, ROOT, CHECK_ADMIN);
                        user.interval = getNodeInnerData2UInt64(loginUser, ROOT, INTERVAL);
                        user.queueCount = getNodeInnerData2UInt64(loginUser, ROOT, MAX_QUEUE);
                    }
                }
                catch (System.Net.WebException e)
                {
                    retCode = DcoResponse.ResCode.E_CONNECTION;
                }
                // occur internal error
                catch (Exception e)
                {
                    retCode = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                    logger.Info(MethodBase.GetCurrentMethod().Name + ":END,  retCode = " + retCode);
                }
            }
            return retCode;
        }

        /// <summary>
        /// Log out
        /// </summary>
        /// <returns></returns>
        public DcoResponse.ResCode Logout()
        {
            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;

            lock (syncObject)
            {
                logger.Info(MethodBase.GetCurrentMethod().Name + ":START");

                NameValueCollection nvc = new NameValueCollection();
                nvc.Add(SESSION_ID, sessionId);

                XmlDocument logoutDoc = new XmlDocument();
                try
                {
                    retCode = restRequest(Method.POST, baseUrl + LOGOUT, nvc, logoutDoc);
                }
                catch (System.Net.WebException e)
                {
                    retCode = DcoResponse.ResCode.E_CONNECTION;
                }
                // occur internal error
                catch (Exception e)
                {
                    retCode = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    if (wc != null)
                    {
                        wc.Dispose();
                    }
                    logger.Info(MethodBase.GetCurrentMethod().Name + ":END,  retCode = " + retCode);
                }
            }
            return retCode;
        }

        /// <summary>
        /// to inquire the first one for the information (to use RESTful)
        /// </summary>
        /// <param name="path">inquired pass</param>
        /// <param name="order">sorting order</param>
        /// <returns></returns>
        public DcoResponse.ResCode GetFolderInfo(string path, Order order)
        {

            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;
            if (path == null)
            {
                throw new ArgumentNullException();
            }

            // The order is stored in a field because GetFolderInfo(path) reads it from there. It
            // is put back to NU afterwards so that later calls without an order use the standard
            // sort. The lock keeps another call's order out in between.
            lock (syncObject)
            {
                this.order = order;

                retCode = GetFolderInfo(path);

                this.order = Order.NU;
            }
            return retCode;
        }

        /// <summary>
        /// to inquire the first one for the information (to use RESTful)
        /// </summary>
        /// <param name="path">inquired pass</param>
        /// <returns></returns>
        public DcoResponse.ResCode GetFolderInfo(string path)
        {
            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;
            if (path == null)
            {
                throw new ArgumentNullException();
            }

            lock (syncObject)
            {
                logger.Info(MethodBase.GetCurrentMethod().Name + ":START");

                // The list is cleared before the request, so after a failed call FolderList is
                // empty, not left with the previous result.
                folderList.Clear();

                NameValueCollection nvc = new NameValueCollection();
                nvc.Add(PATH, path);
                // When no order is given, the field holds NU and "NU" is still sent.
                nvc.Add(ORDER, order.ToString());

                XmlDocument folderDoc = new XmlDocument();
                try
                {
                    // call REST api;get folder metadata
                    retCode = restRequest(Method.GET, baseUrl + METADATA, nvc, folderDoc);
                    if (retCode == DcoResponse.ResCode.SUCCESS)
                    {
                        // paese xml
                        paseFolderXML(folderDoc);
                    }
                }
                catch (System.Net.WebException e)
                {
                    retCode = DcoResponse.ResCode.E_CONNECTION;
                }
                // occur internal error
                catch (Exception e)
                {
                    retCode = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                    logger.Info(MethodBase.GetCurrentMethod().Name + ":END,  retCode = " + retCode);
                }

            }
            return retCode;
        }

        /// <summary>
        /// to pase the first one for the xml information (to use RESTful)
        /// </summary>
        /// <param name="doc"></param>
        private void paseFolderXML(XmlDocument doc)
        {
            // to add information for the first one
            folderList.Add(addElements(doc, RESULT_INFO));
            // to select information of lower level
            XmlNodeList msgList = doc.SelectNodes(ROOT+CHILDINFOLIST);

            for(int i=0; i < msgList.Count ; i++)
            {
                // to add the subordinate information
                folderList.Add(addElements(msgList[i], DOT));
            }
        }

        private string getPath(string aPath, string aName)
        {
            StringBuilder sb = new StringBuilder();
            

            // ROOT is "//", so a root path gives "//name" (the first matching descendant anywhere)
            // with no extra separator. Other paths are joined with "/", for example "." and "name"
            // give "./name".
            if (aPath.Equals(ROOT))
            {
                sb.Append(aPath);
                sb.Append(aName);
            }
            else
            {
                sb.Append(aPath);
                sb.Append(XML_DIR);
                sb.Append(aName);
            }
            return sb.ToString();
        }

        private string getNodeInnerText(XmlNode aNode, string aPath, string aName)
        {
            XmlNode pNode = null;
            string  pCondition = string.Empty;
            if (aNode != null && aPath != null && aName != null)
            {
                string tmpPath = getPath(aPath, aName);
                pNode = aNode.SelectSingleNode(tmpPath);
                if (pNode != null)
                {
                    pCondition = pNode.InnerText;
                }
            }
            return pCondition;
        }

        private bool getNodeInnerData2bool(XmlNode aNode, string aPath, string aName)
        {
            XmlNode pNode = null;
            bool pBool = false;
            if (aNode != null && aPath != null && aName != null)
            {
                string tmpPath = getPath(aPath, aName);
                pNode = aNode.SelectSingleNode(tmpPath);
                if (pNode != null)
                {
                    try
                    {
                        // Convert.ToBoolean accepts only "True" or "False" in any case, with
                        // surrounding whitespace allowed. Any other text, including "1", leaves
                        // the value false.
                        pBool = Convert.ToBoolean(pNode.InnerText);
                    }
                    catch (FormatException e)
                    {
                        /* do nothing*/
                    }
                }
            }
            return pBool;
        }

        private DateTime getNodeInnerData2Datetime(XmlNode aNode, string aPath, string aName)
        {
            XmlNode pNode = null;
            // This fixed date is returned whenever the element is missing, empty, or does not
            // match DATETIME_FORMAT, so callers can recognise a date that was never parsed.
            DateTime pDate = new DateTime(1983, 12, 4, 11, 11, 11);
            if (aNode != null && aPath != null && aName != null)
            {
                string tmpPath = getPath(aPath, aName);
                pNode = aNode.SelectSingleNode(tmpPath);
                if (pNode != null)
                {
                    if (pNode.InnerText != string.Empty)
                    {
                        try
                        {
                            // The format is "yyyy/MM/dd HH:mm:ss", for example "2012/12/20
                            // 10:25:36", whatever the current culture's date separator.
                            pDate = DateTime.ParseExact(pNode.InnerText, DATETIME_FORMAT, CultureInfo.InvariantCulture);
                        }
                        catch (FormatException e)
                        {
                        }
                        catch (ArgumentNullException e)
                        {
                        }
                    }
                }
            }
            return pDate;
        }

        private UInt64 getNodeInnerData2UInt64(XmlNode aNode, string aPath, string aName)
        {
            XmlNode pNode = null;
            UInt64 pUInt64 = 0;
            if (aNode != null && aPath != null && aName != null)
            {
                string tmpPath = getPath(aPath, aName);
                pNode = aNode.SelectSingleNode(tmpPath);
                if (pNode != null)
                {
                    if (pNode.InnerText != string.Empty)
                    {
                        try
                        {
                            // Empty, non-numeric or negative text, and values above
                            // UInt64.MaxValue, all yield 0. An element that is present but invalid
                            // therefore cannot be told apart from a real zero.
                            pUInt64 = Convert.ToUInt64(pNode.InnerText);
                        }
                        catch (FormatException e)
                        {
                        }
                        catch (OverflowException e)
                        {
                        }
                    }
                }
            }
            return pUInt64;
        }

        private Folder addElements(XmlNode node, string nodePath)
        {
            Folder folder = new Folder();

            // folder name
            folder.name = getNodeInnerText(node, nodePath, NAME);
            // folder flag
            folder.isFolder = getNodeInnerData2bool(node, nodePath, IS_FOLDER);
            // registrant
            folder.registant = getNodeInnerText(node, nodePath, REGIST);
            // regst date time
            folder.registDateTime = getNodeInnerData2Datetime(node, nodePath, REGIST_TIME);
            // update date time
            folder.updateDateTime = getNodeInnerData2Datetime(node, nodePath, UPDATE_TIME);
            // shared folder flag
            folder.inShareFolder = getNodeInnerData2bool(node, nodePath, SHARED_FOLDER);
            // size
            folder.size = getNodeInnerData2UInt64(node, nodePath, SIZE);
            // delete user flag
            folder.deleteUser = getNodeInnerData2bool(node, nodePath, DELETEUSER);
            // read only flag
            folder.readOnly = getNodeInnerData2bool(node, nodePath, READONLY);
            // can print flag
            folder.canPrint = getNodeInnerData2bool(node, nodePath, PRN_INFO);
            // can net print
            folder.canNetPrint = getNodeInnerData2bool(node, nodePath, NET_PRN);
            return folder;
        }


        /// <summary>
        /// create a folder (to use RESTful)
        /// </summary>
        /// <param name="parent">sub folder creation object</param>
        /// <param name="name">new folder name</param>
        /// <returns></returns>
        public DcoResponse.ResCode MakeFolder(string parent, string name)
        {
            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;

            if (parent == null || name == null)
            {
                throw new ArgumentNullException();
            }

            lock (syncObject)
            {
                logger.Info(MethodBase.GetCurrentMethod().Name + ":START");

                NameValueCollection nvc = new NameValueCollection();
                nvc.Add(PATH, parent);
                nvc.Add(NAME, name);

                XmlDocument folderDoc = new XmlDocument();
                try
                {
                    // call REST api;Makefolder
                    retCode = restRequest(Method.POST, baseUrl + "Makefolder", nvc, folderDoc);
                }
                catch (System.Net.WebException e)
                {
                    retCode = DcoResponse.ResCode.E_CONNECTION;
                }
                // occur internal error
                catch (Exception e)
                {
                    retCode = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                    logger.Info(MethodBase.GetCurrentMethod().Name + ":END,  retCode = " + retCode);
                }
            }
            return retCode;
        }

        /// <summary>
        /// change the name (to use RESTful)
        /// </summary>
        /// <param name="path">folder of the change object</param>
        /// <param name="name">new name</param>
        /// <returns></returns>
        public DcoResponse.ResCode Rename(string path, string name)
        {
            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;

            if (path == null || name == null)
            {
                throw new ArgumentNullException();
            }

            lock (syncObject)
            {
                logger.Info(MethodBase.GetCurrentMethod().Name + ":START");

                NameValueCollection nvc = new NameValueCollection();
                nvc.Add(PATH, path);
                nvc.Add(NAME, name);

                XmlDocument renameDoc = new XmlDocument();
                try
                {
                    // call REST api;rename
                    retCode = restRequest(Method.POST, baseUrl + "rename", nvc, renameDoc);
                }
                catch (System.Net.WebException e)
                {
                    retCode = DcoResponse.ResCode.E_CONNECTION;
                }
                // occur internal error
                catch (Exception e)
                {
                    retCode = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                    logger.Info(MethodBase.GetCurrentMethod().Name + ":END,  retCode = " + retCode);
                }
            }
            return retCode;
        }

        /// <summary>
        /// to delete a folder (to use RESTful)
        /// </summary>
        /// <param name="path">deleted pass</param>
        /// <returns></returns>
        public DcoResponse.ResCode Delete(string path)
        {
            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;

            if (path == null)
            {
                throw new ArgumentNullException();
            }

            lock (syncObject)
            {
                logger.Info(MethodBase.GetCurrentMethod().Name + ":START");

                NameValueCollection nvc = new NameValueCollection();
                nvc.Add(SESSION_ID, sessionId);
                nvc.Add(PATH, path);

                XmlDocument deleteDoc = new XmlDocument();
                try
                {
                    // call REST api;delete
                    retCode = restRequest(Method.POST, baseUrl + "delete", nvc, deleteDoc);
                }
                catch (System.Net.WebException e)
                {
                    retCode = DcoResponse.ResCode.E_CONNECTION;
                }
                // occur internal error
                catch (Exception e)
                {
                    retCode = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                    logger.Info(MethodBase.GetCurrentMethod().Name + ":END,  retCode = " + retCode);
                }
            }
            return retCode;
        }

        /// <summary>
        /// to download the file thumbnail (to use RESTful)
        /// </summary>
        /// <param name="path">downloaded pass</param>
        /// <param name="saveFileName">local file path after downloaded</param>
        /// <param name="thumbnail">downloaded thumbnail size</param>
        /// <returns></returns>
        public DcoResponse.ResCode ThumbnailDownload(string path, string saveFileName, Thumbnail thumbnail)
        {
            if (path == null || saveFileName == null)
            {
                throw new ArgumentNullException();
            }
            return Download(path, saveFileName, false, thumbnail);
        }

        /// <summary>
        /// to download the file (to use RESTful)
        /// </summary>
        /// <param name="path">downloaded pass</param>
        /// <param name="saveFileName">local file path after downloaded</param>
        /// <returns></returns>
        public DcoResponse.ResCode FileDownload(string path, string saveFileName)
        {           
            if (path == null || saveFileName == null)
            {
                throw new ArgumentNullException();
            }
            // The thumbnail size is ignored when isFile is true. S is passed only to fill the
            // parameter.
            return Download(path, saveFileName, true, Thumbnail.S);
        }

        /// <summary>
        /// to download the file (to use RESTful)
        /// </summary>
        /// <param name="path">downloaded pass</param>
        /// <param name="saveFileName">local file path after downloaded</param>
        /// <param name="isFile">is downloaded a file</param>
        /// <returns></returns>
        private DcoResponse.ResCode Download(string path, string saveFileName, bool isFile, Thumbnail thumbnail)
        {
            // The lock is taken on the same object as every other operation, so a download cannot
            // overlap a login, listing or upload on the shared WebClient.
            object syncObj = syncObject;
            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;
            lock (syncObj)
            {
                if (isFile)
                {
                    logger.Info(MethodBase.GetCurrentMethod().Name + ":START");
                }
                else
                {
                    logger.Info(MethodBase.GetCurrentMethod().Name + ":Start, Size is " + thumbnail);
                }

                NameValueCollection nvc = new NameValueCollection();
                nvc.Add(SESSION_ID, sessionId);
                nvc.Add(PATH, path);
                if (!isFile)
                {
                    switch (thumbnail)
                    {
                        case Thumbnail.L:
                            // thumbnail size L
                            nvc.Add(SIZE, SIZE_L);
                            break;
                        case Thumbnail.M:
                            // thumbnail size M
                            nvc.Add(SIZE, SIZE_M);
                            break;
                        // Any size other than L or M, including S, sends "S".
                        default:
                            // thumbnail size S default
                            nvc.Add(SIZE, SIZE_S);
                            break;
                    }
                }
                // The parameters are sent as a query string because DownloadFile issues a GET.
                // QueryString stays on wc until it is replaced or wc is disposed.
                wc.QueryString = nvc;

                try
                {
                    // download a file (call REST api;DownloadFile)
                    if (isFile)
                    {
                        restDownloadRequest(baseUrl + DL_FILE, nvc, saveFileName);
                    }
                    else
                    {
                        restDownloadRequest(baseUrl + DL_THUMBNAIL, nvc, saveFileName);
                    }
                    // restDownloadRequest reports its result through the retCode field, not a
                    // return value, so the field is copied into the local here while still under
                    // the lock.
                    retCode = this.retCode;
                }
                catch (System.Net.WebException e)
                {
                    retCode = DcoResponse.ResCode.E_CONNECTION;
                }
                // occur internal error
                catch (Exception e)
                {
                    retCode = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                    logger.Info(MethodBase.GetCurrentMethod().Name + ":END,  retCode = " + retCode);
                }
            }

            return retCode;
        }

        private void restDownloadRequest(string path, NameValueCollection ps, string saveFileName)
        {
            Uri uri = new Uri(path);
            wc.DownloadFile(uri, saveFileName);
            // DownloadFile throws WebException for error statuses, so in practice this switch sees
            // successful responses. The non-OK cases only apply if a response with such a status
            // returns without an exception.
            HttpWebResponse wr = (HttpWebResponse)wc.Response;
            switch (wr.StatusCode)
            {

                case HttpStatusCode.OK:
                    retCode = DcoResponse.ResCode.SUCCESS;
                    break;
                case HttpStatusCode.BadRequest:
                    retCode = DcoResponse.ResCode.RE_PARAM;
                    break;
                case HttpStatusCode.Unauthorized:
                    retCode = DcoResponse.ResCode.RE_AUTH_PARAM;
                    break;
                case HttpStatusCode.Forbidden:
                    retCode = DcoResponse.ResCode.RE_OBJECT_ADMIN;
                    break;
                case HttpStatusCode.NotFound:
                    retCode = DcoResponse.ResCode.RE_OBJECT;
                    break;
                case HttpStatusCode.RequestTimeout:
                    retCode = DcoResponse.ResCode.RE_SESSION_TIMEOUT;
                    break;
                case HttpStatusCode.PreconditionFailed:
                    retCode = DcoResponse.ResCode.RE_HTTPMETHOD;
                    break;
                case HttpStatusCode.InternalServerError:
                    retCode = DcoResponse.ResCode.RE_PUBLIC_EXCEPTION;
                    break;
                default:
                    retCode = DcoResponse.ResCode.E_CONNECTION;
                    break;
            }

        }

        private void restDownloadRequestAsync(string path, NameValueCollection ps, string saveFileName)
        {
            Uri uri = new Uri(path);
            // E_PROGRESS must be set before DownloadFileAsync starts. Otherwise a leftover code
            // from the last call would end the wait loop at once.
            retCode = DcoResponse.ResCode.E_PROGRESS;
            CancelFlag  = false;
            wc.DownloadFileAsync(uri, saveFileName);
            // This loop blocks the calling thread, checking every 500 ms until wcFileCompleted
            // replaces E_PROGRESS with a final code. If the completion event never fires, the loop
            // never exits.
            while (retCode == DcoResponse.ResCode.E_PROGRESS)
            {
                Thread.Sleep(500);
            }
        }

        private void wcFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // This reads wc.Response before checking e.Error. If the request failed before any
            // response arrived, the cast or the StatusCode access can throw inside the event
            // handler.
            int wrResult = (int)((HttpWebResponse)wc.Response).StatusCode;

            if(e.Error != null )
            {
                retCode = DcoResponse.ResCode.E_SYSTEM;
            }
            else if (e.Cancelled)
            {
                retCode = DcoResponse.ResCode.E_CANCELLDED;
            }
            else if (wrResult == 200)
            {
                retCode = DcoResponse.ResCode.SUCCESS;
            }
            else
            {
                retCode = DcoResponse.ResCode.E_CONNECTION;
            }
            wc.Dispose();
        }


        private void wcDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgressPercentage = e.ProgressPercentage;
            TotalBytesToReceive = e.TotalBytesToReceive;
            BytesReceived = e.BytesReceived;
            // Cancellation is only checked when a progress event arrives, so setting CancelFlag
            // takes effect at the next progress report, not immediately.
            if (CancelFlag && wc != null)
            {
                wc.CancelAsync();
            }
        }


        /// <summary>
        /// to upload the file (to use RESTful)
        /// </summary>
        /// <param name="path">uploaded pass</param>
        /// <param name="localFilePath">local file path to be uploaded</param>
        /// <param name="update">flag to check if update or not</param>
        /// <returns></returns>
        public DcoResponse.ResCode Upload(string path, string localFilePath, string update)
        {
            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;
            if (path == null || localFilePath == null || update == null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                retCode = Upload(path, localFilePath, update, null);
            }
            catch (ArgumentException e)
            {
                // Rethrowing with "throw e" resets the stack trace to this method.
                throw e;
            }

            return retCode;
        }

        /// <summary>
        /// to upload the file (to use RESTful)
        /// </summary>
        /// <param name="path">uploaded pass</param>
        /// <param name="localFilePath">local file path to be uploaded</param>
        /// <param name="update">flag to check if update or not</param>
        /// <param name="uploadFileName">filename to be fixed after uploaded</param>
        /// <returns></returns>
        public DcoResponse.ResCode Upload(string path, string localFilePath, string update, string uploadFileName)
        {
            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;

            string fileName  = string.Empty;
            if (path == null || localFilePath == null || update == null)
            {
                throw new ArgumentNullException();
            }

            // A null or empty upload name falls back to the local file's name, for example
            // "C:\\a\\report.pdf" uploads as "report.pdf".
            if (!string.IsNullOrEmpty(uploadFileName))
            {
                fileName = uploadFileName;
            }
            else
            {
                fileName = Path.GetFileName(localFilePath);
            }

            lock (syncObject)
            {
                XmlDocument uploadDoc = new XmlDocument();
                logger.Info(MethodBase.GetCurrentMethod().Name + ":START");

                NameValueCollection nvc = new NameValueCollection();
                nvc.Add(SESSION_ID, sessionId);
                nvc.Add(PATH, path);
                nvc.Add(UPDATE, update);

                try
                {
                    // upload file (call REST api;UploadFile)
                    retCode = restUploadRequest(baseUrl + "UploadFile", nvc, localFilePath, uploadDoc, fileName);
                }
                catch (System.Net.WebException e)
                {
                    retCode = DcoResponse.ResCode.E_CONNECTION;
                }
                catch (ArgumentNullException e)
                {
                    retCode = DcoResponse.ResCode.E_SYSTEM;
                }
                // occur internal error
                catch (Exception e)
                {
                    retCode = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                    logger.Info(MethodBase.GetCurrentMethod().Name + ":END,  retCode = " + retCode);
                }
            }

            return retCode;
        }

        /// <summary>
        /// to post the file (to use RESTful)
        /// </summary>
        /// <param name="path">parameter of URL</param>
        /// <param name="ps">parameter of URL</param>
        /// <param name="localFilePath">local file path to be posted</param>
        /// <returns></returns>
        private DcoResponse.ResCode restUploadRequest(string path, NameValueCollection ps, string localFilePath, XmlDocument doc, string uploadFileName)
        {
            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;
            string fileName = string.Empty;

            if (path == null || ps == null || localFilePath == null || doc == null)
            {
                throw new ArgumentNullException();
            }

            if (!string.IsNullOrEmpty(uploadFileName))
            {
                fileName = uploadFileName;
            }
            else
            {
               fileName= Path.GetFileName(localFilePath);
            }

            // FileShare.None locks the local file against other readers and writers for the whole
            // upload. If another process already has the file open, File.Open throws.
            using (FileStream fsSource = File.Open(localFilePath,
                FileMode.Open, FileAccess.Read, FileShare.None))
            {
                UploadFile[] files = new UploadFile[] 
                { 
                    new UploadFile 
                    {   
                        // to constitute POSTed file name
                        Name = DEF_FILENAME,
                        
                        // to constitute the file name of the local PC
                        Filename = fileName, 
                        ContentType = CT_OCTET, 
                        Stream = fsSource 
                    }
                };

                byte[] responseData = UploadFiles(path, files, ps);
                try
                {
                    // The full response is logged without the 1024-character limit used by
                    // getXmlDocument.
                    response_body = Encoding.UTF8.GetString(responseData);
        
                    logger.Debug("response:" + response_body);

                    doc.LoadXml(response_body);

                    XmlNamespaceManager xnm = new XmlNamespaceManager(doc.NameTable);

                    xnm.AddNamespace("dco", ns);

                    // to get the return code value
                    retCode = getResCode(doc);
                }
                catch (ArgumentException e)
                {
                    // do nothing
                }
            }

            return retCode;
        }

        public DcoResponse.ResCode getResCode(XmlDocument aDoc)
        {
            // RE_ETC is returned when the document is null, has no retCode element, or its text is
            // not an integer.
            DcoResponse.ResCode retCode = DcoResponse.ResCode.RE_ETC;
            // to acquire return code
            if (aDoc != null)
            {
                // RETCODE is "//retCode", which matches the first retCode element anywhere in the
                // document.
                XmlNode node = aDoc.SelectSingleNode(RETCODE);
                if (node != null)
                {
                    try
                    {
                        // Convert.ToInt32 can also throw OverflowException for out-of-range text.
                        // Only FormatException is caught here, so an overflow propagates to the
                        // caller.
                        int code = Convert.ToInt32(node.InnerText);
                        // to get ResCode
                        retCode = DcoResponse.getResCode(code);
                    }
                    catch (FormatException e)
                    {
                        // do nothing
                    }
                }
            }
            return retCode;
        }

        #region private method
        private byte[] UploadFiles(string address, IEnumerable<UploadFile> files, NameValueCollection values)
        {
            var request = (HttpWebRequest)WebRequest.Create(address);
            request.Method = "POST";
            request.CookieContainer = cookie;
            // The boundary is built from the current clock ticks in hexadecimal, so two uploads
            // started within the same tick get the same boundary. The header carries the bare
            // value, and the body lines get a leading "--" added just below, as
            // multipart/form-data requires.
            var boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x", NumberFormatInfo.InvariantInfo);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            boundary = "--" + boundary;

            if (proxy != null)
            {
                if (proxy.UseSystemProxy)
                {
                    request.Proxy = WebRequest.GetSystemWebProxy();
                }
                else
                {
                    request.Proxy = proxy;
                }
            }
            using (var requestStream = request.GetRequestStream())
            {

                // write user request 
                foreach (string key in values.Keys)
                {
                    var buffer = Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                    
                    requestStream.Write(buffer, 0, buffer.Length);
                    
                    // The format puts two line breaks after the header, leaving the blank line
                    // that separates part headers from the field value.
                    buffer = Encoding.ASCII.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"{1}{1}", key, Environment.NewLine));
                    
                    requestStream.Write(buffer, 0, buffer.Length);
                    
                    buffer = Encoding.UTF8.GetBytes(values[key] + Environment.NewLine);
                    
                    requestStream.Write(buffer, 0, buffer.Length);
                }

                // write file posting request
                foreach (var file in files)
                {
                    var buffer = Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                    
                    requestStream.Write(buffer, 0, buffer.Length);
                    
                    // The file name is encoded as UTF-8 while the other header lines use ASCII, so
                    // non-ASCII names reach the server as raw UTF-8 bytes inside the quoted
                    // filename.
                    buffer = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"{2}", file.Name, file.Filename, Environment.NewLine));
                    
                    requestStream.Write(buffer, 0, buffer.Length);
                    
                    buffer = Encoding.ASCII.GetBytes(string.Format("Content-Type: {0}{1}{1}", file.ContentType, Environment.NewLine));
                    
                    requestStream.Write(buffer, 0, buffer.Length);

                    // post file content
                    var count = 0;
                    // The file is copied in 4096-byte chunks, so the whole file is never held in
                    // memory at once. The loop ends when Read returns 0 at end of stream.
                    var maxRead = 4096;
                    var buffer1 = new byte[maxRead];
                    while ((count = file.Stream.Read(buffer1, 0, maxRead)) > 0)
                    {
                        requestStream.Write(buffer1, 0, count);
                    }

                    // Each file part ends with a line break before the next boundary line. Without
                    // it the boundary would run into the file bytes.
                    buffer = Encoding.ASCII.GetBytes(Environment.NewLine);
                    
                    requestStream.Write(buffer, 0, buffer.Length);
                }

                // The closing delimiter is the boundary followed by "--". Without it the server
                // cannot tell where the last part ends.
                var boundaryBuffer = Encoding.ASCII.GetBytes(boundary + "--");
                
                requestStream.Write(boundaryBuffer, 0, boundaryBuffer.Length);
            }

            using (var response = request.GetResponse())
            using (var responseStream = response.GetResponseStream())
            using (var stream = new MemoryStream())
            {
                var buffer = new byte[4096];
                int count;
                while ((count = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, count);
                }
                return stream.ToArray();
            }
        }

        #endregion


        #region move method
        /// <summary>
        ///  to move data and folder (to mood RESTful)
        /// </summary>
        /// <param name="from">move source</param>
        /// <param name="to">move destination</param>
        /// <returns></returns>
        public DcoResponse.ResCode Move(string from, string to)
        {
            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;

            if (from == null || to == null)
            {
                throw new ArgumentNullException();
            }

            lock (syncObject)
            {
                NameValueCollection nvc = new NameValueCollection();
                nvc.Add(FROM, from);
                nvc.Add(TO, to);

                XmlDocument moveDoc = new XmlDocument();
                try
                {
                    // call REST api 
                    retCode = restRequest(Method.POST, baseUrl + MOVE, nvc, moveDoc);
                }
                catch (System.Net.WebException e)
                {
                    retCode = DcoResponse.ResCode.E_CONNECTION;
                }
                // occur internal error
                catch (Exception e)
                {
                    retCode = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                }
            }

            return retCode;
        }
        #endregion

        #region check Maintenance
        /// <summary>
        /// to inquire the server maintenance schedule
        /// </summary>
        /// <param name="URI">URI for inquiring maintenance schedule</param>
        /// <returns></returns>
        public DcoResponse.ResCode GetMaintenanceInfo(string URI)
        {
            DcoResponse.ResCode dcoRes = DcoResponse.ResCode.E_SYSTEM;
            bool rVal = false;

            string path = null;
            if (URI != null)
            {
                path = URI;
            }
            else
            {
                // A null URI selects the built-in service-info address. An empty string is passed
                // through as is.
                path = DEF_SRVINFO_URI;
            }
            lock (syncObject)
            {
                logger.Info(MethodBase.GetCurrentMethod().Name + ":START");


                XmlDocument doc = new XmlDocument();
                try
                {

                    NameValueCollection ps = new NameValueCollection();
                    rVal = getServerInfo(path, ps, doc);
                    // When the schedule cannot be fetched or parsed, E_SEVER_MAINTENANCE is
                    // returned and MainteDoc is null.
                    if (!rVal)
                    {
                        dcoRes = DcoResponse.ResCode.E_SEVER_MAINTENANCE;
                        mainteDoc = null;
                    }
                    else
                    {
                        MainteDoc = doc;
                        dcoRes = DcoResponse.ResCode.SUCCESS;
                    }
                }
                catch (System.Net.WebException e)
                {
                    dcoRes = DcoResponse.ResCode.E_CONNECTION;
                }
                // occur internal error
                catch (Exception e)
                {
                    dcoRes = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    logger.Info(MethodBase.GetCurrentMethod().Name + ":END,  retCode = " + dcoRes);
                }
            }
            return dcoRes;
        }
        #endregion

        public DcoResponse.ResCode Capacity()
        {
            DcoResponse.ResCode retCode = DcoResponse.ResCode.E_SYSTEM;

            lock (syncObject)
            {
                logger.Info(MethodBase.GetCurrentMethod().Name + ":START");

                NameValueCollection nvc = new NameValueCollection();

                XmlDocument capacityDoc = new XmlDocument();
                try
                {
                    // call REST api;capacity
                    retCode = restRequest(Method.GET, baseUrl + CAPACITY, nvc, capacityDoc);
                    if (retCode == DcoResponse.ResCode.SUCCESS)
                    {
                        tenant.Capacity = getNodeInnerData2UInt64(capacityDoc, ROOT, CAPACITY);
                        tenant.Used = getNodeInnerData2UInt64(capacityDoc, ROOT, USED);
                    }
                }
                catch (System.Net.WebException e)
                {
                    retCode = DcoResponse.ResCode.E_CONNECTION;
                }
                // occur internal error
                catch (Exception e)
                {
                    retCode = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                    logger.Info(MethodBase.GetCurrentMethod().Name + ":END,  retCode = " + retCode);
                }
            }
            return retCode;
        }


        /// <summary>
        /// to load the response body into an XmlDocument
        /// </summary>
        /// <param name="resData">data response body acquired</param>
        /// <param name="aDoc">born XmlDoc</param>
        /// <returns></returns>
        private bool getXmlDocument(byte[] resData, XmlDocument aDoc)
        {
            bool retVal = false;
            if (resData != null && aDoc != null)
            {
                try
                {
                    string sData = string.Empty;
                    string sLogData = string.Empty;
                    sData =Encoding.UTF8.GetString(resData);
                    // Only the first LOG_LENGTH (1024) characters are logged, to keep the debug
                    // log small. For example, a 5000-character body logs its first 1024
                    // characters, while the whole string is still parsed.
                    if (sData.Length >= LOG_LENGTH)
                    {
                        sLogData = sData.Substring(0, LOG_LENGTH);
                    }
                    else
                    {
                        sLogData = sData;
                    }
        
                    logger.Debug("response:" + sLogData);
                    // XmlException from malformed XML is not among the caught types here, so it
                    // propagates to the caller.
                    aDoc.LoadXml(sData);

                    retVal = true;
                }
                catch (ArgumentException e)
                {
                    // do nothing
                }
                catch (NotSupportedException e)
                {
                    // do nothing
                }
                catch ( XPathException e )
                {
                    // do nothing
                }
            }
            return retVal;
        }

        /// <summary>
        /// to acquire server information (to use RESTful) 
        /// </summary>
        /// <param name="path">acquired pass</param>
        /// <param name="ps">parameter of URL</param>
        /// <param name="doc">XML after response</param>
        /// <returns></returns>
        private bool getServerInfo(string path, NameValueCollection ps, XmlDocument doc)
        {
            bool retval = false;
            if (path == null || ps == null || doc == null)
            {
                throw new ArgumentException();
            }

            try
            {
                wc.QueryString = ps;
                byte[] responseData = wc.DownloadData(path);

                if (responseData != null)
                {
                    retval = getXmlDocument(responseData, doc);
                }
            }
            catch (System.Net.WebException e)
            {
                // do nothing
            }
            catch (NotSupportedException e)
            {
                // do nothing
            }
            catch (XPathException e)
            {
                // do nothing
            }
            return retval;
        }

        /// <summary>
        /// REST API request（only get result is "SUCCESS"）
        /// </summary>
        /// <param name="method">REST transmission method</param>
        /// <param name="path">URL used for transmission</param>
        /// <param name="ps">parameter to be transmitted</param>
        /// <param name="doc">XML after response</param>
        private DcoResponse.ResCode restRequest(Method method, string path, NameValueCollection ps, XmlDocument doc)
        {
            DcoResponse.ResCode retVal = DcoResponse.ResCode.E_CONNECTION;

            if (path == null || ps == null || doc == null)
            {
                throw new ArgumentException();
            }

            try
            {
                byte[] responseData;
                bool bRetVal = false;
                if (method == Method.POST)
                {
                    // For POST the parameters go in the form body via UploadValues, with no query
                    // string left from an earlier GET. For GET they go on the query string.
                    wc.QueryString = new NameValueCollection();
                    responseData = wc.UploadValues(path, ps);
                }
                else
                {
                    // set user request（to get：QueryString）
                    wc.QueryString = ps;

                    responseData = wc.DownloadData(path);
                }

                // If the body cannot be parsed as XML, retVal keeps its initial E_CONNECTION even
                // though the server did answer.
                bRetVal = getXmlDocument(responseData, doc);
                if (bRetVal)
                {
                    
                    // The namespace manager is built but never passed to any query, so the result
                    // code is read with a namespace-free XPath.
                    XmlNamespaceManager xnm = new XmlNamespaceManager(doc.NameTable);
                    xnm.AddNamespace("dco", ns);
                    // to acquire return code
                    retVal = getResCode(doc);
                }
            }
            //Protocol Error
            catch (System.Net.WebException e)
            {
                // Only protocol errors are mapped to codes here. Timeouts, DNS failures and other
                // non-protocol WebExceptions fall through and return E_CONNECTION, the starting
                // value.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpWebResponse resp = (HttpWebResponse)e.Response;
                    // Both 302 Found and 503 Service Unavailable are treated as server
                    // maintenance. Any other HTTP error status becomes RE_ETC.
                    if (resp.StatusCode == HttpStatusCode.Found)
                    {
                        // maintenance
                        retVal = DcoResponse.ResCode.E_SEVER_MAINTENANCE;
                    }
                    else if (resp.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        // maintenance
                        retVal = DcoResponse.ResCode.E_SEVER_MAINTENANCE;
                    }
                    else
                    {
                        retVal = DcoResponse.ResCode.RE_ETC;
                    }
                }
            }
            catch (NotSupportedException e)
            {
                retVal = DcoResponse.ResCode.RE_PUBLIC_EXCEPTION;
                // The assignment is discarded because the exception is rethrown. Public callers
                // then map it to E_SYSTEM.
                throw e;
            }
            catch (XPathException e)
            {
                throw e;
            }
            return retVal;
        }

        #region public delegates
        /// <summary>
        /// Delegate of Login,LoginUser,Logout
        /// </summary>
        /// <returns></returns>
        public delegate DcoResponse.ResCode DcoDelegate();
        /// <summary>
        /// Delegate of GetFolderInfo,Delete,
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public delegate DcoResponse.ResCode DcoDelegate2(string path);
        /// <summary>
        /// Delegate of MakeFolder and Rename
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public delegate DcoResponse.ResCode DcoDelegate3(string path, string name);
        /// <summary>
        /// Delegate of FileDwonload and ThumbnailDownload 
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <param name="thumnails"></param>
        /// <returns></returns>
        public delegate DcoResponse.ResCode DcoDelegate4(string path, string name, Thumbnail thumnails);
        /// <summary>
        /// Delegate of Upload
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <param name="update"></param>
        /// <returns></returns>
        public delegate DcoResponse.ResCode DcoDelegate5(string path, string name, string update);
        #endregion

        /// <summary>
        ///  metadata structure for the first one
        /// </summary>
        public struct Folder
        {
            /// <summary>
            /// first one name
            /// </summary>
            public string name;//return info/name
            /// <summary>
            /// folder flag
            /// </summary>
            public bool isFolder;//return info/isFolder
            /// <summary>
            /// registrant
            /// </summary>
            public string registant;//return info/registrant
            /// <summary>
            /// registered date(ex:2012/12/20 10:25:36)
            /// </summary>
            public DateTime registDateTime;//return info/registDateTime
            /// <summary>
            /// the last date of update(ex:2012/12/20 10:25:36)
            /// </summary>
            public DateTime updateDateTime;//return info/updateDateTime
            /// <summary>
            /// sharing flag
            /// </summary>
            public bool inShareFolder;//return info/inSharedFolder
            /// <summary>
            /// deleted flag by the user
            /// </summary>
            public bool deleteUser;//return info/deleteUser
            /// <summary>
            /// flag of read only
            /// </summary>
            public bool readOnly;//return info/readOnly
            /// <summary>
            /// print flag
            /// </summary>
            public bool canPrint;//return info/canPrint
            /// <summary>
            /// netprint flag
            /// </summary>
            public bool canNetPrint;//return info/netprint
            /// <summary>
            /// file size
            /// </summary>
            public ulong size;//return info/nsize
        }
        /// <summary>
        /// GET,POST of REST method
        /// </summary>
        public enum Method
        {
            /// <summary>
            /// GET of REST
            /// </summary>
            GET,
            /// <summary>
            /// POST of REST
            /// </summary>
            POST
        }
        /// <summary>
        /// sorting order of acquisition information
        /// </summary>
        public enum Order
        {
            /// <summary>
            /// standard
            /// </summary>
            NU,
            /// <summary>
            /// the latest update date (descending order)
            /// </summary>
            ND,
            /// <summary>
            /// also the fast new update date (ascending order)
            /// </summary>
            UU,
            /// <summary>
            /// the old update date (descending order)
            /// </summary>
            UD,
 	        /// <summary>
            /// the fast new update date (ascending order)
            /// </summary>
            EU,
            /// <summary>
            /// also the fast new update date (descending order)
            /// </summary>
            ED
        }
        /// <summary>
        /// size of REST thumbnail
        /// </summary>
        public enum Thumbnail
        {
            /// <summary>
            /// 40x40
            /// </summary>
            S,
            /// <summary>
            /// 120x120
            /// </summary>
            M,
            /// <summary>
            /// 260x260
            /// </summary>
            L,
        }

    }
}
