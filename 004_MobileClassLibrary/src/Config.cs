/*
 * Reads and writes settings kept in the XML file db\Message.xml under the application base
 * directory. Every public getter goes through GetConfigInfo, which asks MobileConfig for a new
 * Hashtable built by GetSoftWareInfo. As a result, each property read loads and parses the whole
 * file again, and no value is cached between calls. When read, stored values other than
 * mobileversion pass through Encrypt.Decode. Save and WriteServerInfo pass new values through
 * Encrypt.Encode and write them into elements that already exist. The emptiness checks combine
 * several getters to tell whether the software type and the database settings have been filled in.
 */
using System;
using System.Collections;
using System.Xml;
using MobileClassLibrary;
using DBUtility;

public class UserConfig
{
    /// <summary>
    /// Resolved once, when the class is first used, against the application's base directory;
    /// GetSoftWareInfo and Save both use this same path.
    /// </summary>
    static string xmlPath = AppDomain.CurrentDomain.BaseDirectory + @"db\Message.xml";

    public UserConfig()
    {

    }

    /// <summary>
    /// Keys of the Hashtable built by GetSoftWareInfo. Every member except MobileVersion is paired
    /// there with one XML element name; for example, DBConnection pairs with constr and DBServer
    /// with servername.
    /// </summary>
    private enum Config
    {
        SoftType, UserCount, CardNum, CardPwd, DogNum,
        HardWarekey, DBServer, DBUserName, DBPwd, DBConnection,
        MobileVersion
    }

    /// <summary>
    /// 配置信息是否为空
    /// </summary>
    public static bool IsUserConfigEmpty
    {
        get
        {
            // True as soon as the software type is empty or any of constr, servername or username
            // is empty. Because each getter reloads the file, one call can read it up to four
            // times.
            return IsEmptySoftType || IsEmptyConnectionString;
        }
    }

    public static String SoftType
    {
        get
        {
            return GetConfigInfo(Config.SoftType);
        }
    }

    public static string ConnectionString
    {
        get
        {
            return GetConfigInfo(Config.DBConnection);
        }
    }

    public static string DogNo
    {
        get
        {
            return GetConfigInfo(Config.DogNum);
        }
    }

    public static string CardNo
    {
        get
        {
            return GetConfigInfo(Config.CardNum);
        }
    }

    public static string CardPwd
    {
        get
        {
            return GetConfigInfo(Config.CardPwd);
        }
    }

    public static string UserCount
    {
        get
        {
            return GetConfigInfo(Config.UserCount);
        }
    }

    public static string HardWarekey
    {
        get
        {
            return GetConfigInfo(Config.HardWarekey);
        }
    }
    public static string DBServer
    {
        get
        {
            return GetConfigInfo(Config.DBServer);
        }
    }

    public static string DBUserName
    {
        get
        {
            return GetConfigInfo(Config.DBUserName);
        }
    }

    public static string DBPwd
    {
        get
        {
            return GetConfigInfo(Config.DBPwd);
        }
    }

    /// <summary>
    /// 软件类型是否为空
    /// </summary>
    public static bool IsEmptySoftType
    {
        get
        {
            return String.IsNullOrEmpty(SoftType);
        }
    }

    /// <summary>
    /// 链接字符串是否为空
    /// </summary>
    public static bool IsEmptyConnectionString
    {
        get
        {
            // The password is not checked, so a blank pwd still counts as configured.
            return string.IsNullOrEmpty(ConnectionString) ||
                   string.IsNullOrEmpty(DBServer) ||
                   string.IsNullOrEmpty(DBUserName);
        }
    }

    /// <summary>
    /// 手机版本
    /// </summary>
    public static string MobileVersion
    {
        get
        {
            return GetConfigInfo(Config.MobileVersion);
        }
    }

    /// <summary>
    /// 得到手机所有配置
    /// </summary>
    private static Hashtable MobileConfig
    {
        get
        {
            return GetSoftWareInfo();
        }
    }

    /// <summary>
    /// 得到xml文件中的信息
    /// </summary>
    /// <returns></returns>
    private static Hashtable GetSoftWareInfo()
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities that the file
            // refers to.
            doc.XmlResolver = null;
            doc.Load(xmlPath);
            Hashtable keyTable = new Hashtable();
            // Maps each XML element name to the enum key its value is stored under. Each key is
            // added once, so the Hashtable's iteration order has no effect on the result.
            keyTable.Add("softtype", Config.SoftType);
            keyTable.Add("usernum", Config.UserCount);
            keyTable.Add("cardnum", Config.CardNum);
            keyTable.Add("cardpwd", Config.CardPwd);
            keyTable.Add("dognum", Config.DogNum);
            keyTable.Add("hardwarekey", Config.HardWarekey);
            keyTable.Add("username", Config.DBUserName);
            keyTable.Add("pwd", Config.DBPwd);
            keyTable.Add("servername", Config.DBServer);
            keyTable.Add("constr", Config.DBConnection);
            Hashtable t = new Hashtable();
            XmlNode nd = null;
            foreach (DictionaryEntry de in keyTable)
            {
                string key = de.Key.ToString().Trim();
                // Only the first element with this tag anywhere in the document is used; its
                // trimmed text is decoded before it is stored.
                nd = doc.GetElementsByTagName(key).Item(0);
                if (nd != null)
                {
                    t.Add((Config)de.Value, Encrypt.Decode(nd.InnerText.Trim()));
                }
                else
                {
                    // A missing element is stored as an empty string rather than left out, so
                    // GetConfigInfo finds a value for every key as long as the file loaded.
                    t.Add((Config)de.Value, string.Empty);
                }
            }
            nd = doc.GetElementsByTagName("mobileversion").Item(0);
            if (nd != null)
            {
                // Unlike the other settings, mobileversion is stored as plain text and is not
                // passed through Decode.
                t.Add(Config.MobileVersion, nd.InnerText.Trim());
            }
            else
            {
                t.Add(Config.MobileVersion, string.Empty);
            }
            return t;
        }
        catch (Exception ex)
        {
            // Any failure while loading or decoding replaces the whole table with null instead of
            // a partial result.
            return null;
        }
    }

    /// <summary>
    /// 获取配置项的值
    /// </summary>
    /// <param name="MConfig"></param>
    /// <returns></returns>
    private static string GetConfigInfo(Config MConfig)
    {
        // If GetSoftWareInfo returned null, indexing it throws a NullReferenceException here. So
        // an unreadable file makes every getter throw, while a missing element only yields an
        // empty string.
        return MobileConfig[MConfig].ToString().Trim();
    }

    /// <summary>
    /// 保存配置信息
    /// </summary>
    /// <param name="ConfigTable"></param>
    /// <returns></returns>
    public static bool Save(Hashtable ConfigTable)
    {
        // ConfigTable keys must be XML element names such as constr or servername, not Config
        // members. Keys with no matching element are skipped without error, and only the first
        // matching element is changed.
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(UserConfig.xmlPath);            
            foreach (DictionaryEntry de in ConfigTable)
            {
                XmlNodeList nd = doc.GetElementsByTagName(de.Key.ToString());
                if (nd.Count != 0)
                {
                    // A null value throws here. Since doc.Save comes after the loop, Save then
                    // returns false and writes nothing.
                    nd.Item(0).InnerText = DBUtility.Encrypt.Encode(de.Value.ToString());
                }
            }
            doc.Save(UserConfig.xmlPath);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// 写服务器信息
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="serverInfo"></param>
    /// <returns></returns>
    public static string WriteServerInfo(string filePath, Hashtable serverInfo)
    {
        // Returns an empty string on success, otherwise the exception message. Unlike Save, all
        // four elements must exist and serverInfo must hold all four keys; if either is missing,
        // the call throws before doc.Save, so nothing is written.
        string strdec = "";
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(filePath);
            doc.GetElementsByTagName("username").Item(0).InnerText = DBUtility.Encrypt.Encode(serverInfo["username"].ToString());
            doc.GetElementsByTagName("pwd").Item(0).InnerText = DBUtility.Encrypt.Encode(serverInfo["pwd"].ToString());
            doc.GetElementsByTagName("servername").Item(0).InnerText = DBUtility.Encrypt.Encode(serverInfo["servername"].ToString());
            doc.GetElementsByTagName("constr").Item(0).InnerText = DBUtility.Encrypt.Encode(serverInfo["constr"].ToString());
            doc.Save(filePath);
        }
        catch (Exception ex)
        {
            strdec = ex.Message;
        }
        return strdec;
    }
}
