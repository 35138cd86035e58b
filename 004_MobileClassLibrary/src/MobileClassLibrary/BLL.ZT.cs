/*
 * Holds account-set helpers. DBServer carries server, user, password and database settings. ZT
 * fetches the account list, reads an account set's type, and writes version or registration values
 * into an XML settings file. getVersion and MobileAccountList query the database on every call.
 * WriteSoftWareInfo loads, edits and saves the file, and it reports failures as a message string
 * instead of throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using System.Web;
using System.Xml;

using DBUtility;

using MobileClassLibrary;


namespace MobileClassLibrary
{
    public class DBServer
    {

        private string dbUser;
        public string DBUser
        {
            get { return dbUser; }
            set { dbUser = value; }
        }


        private string dbServerName;
        public string DBServerName
        {
            get { return dbServerName; }
            set { dbServerName = value; }
        }


        private string dbPwd;
        public string DBPwd
        {
            get { return dbPwd; }
            set { dbPwd = value; }
        }

        private string dbName;
        public string DBName
        {
            get { return dbName; }
            set { dbName = value; }
        }

    }


    public class ZT
    {
        /// <summary>
        /// 订单客户端最新日期
        /// </summary>
        public static string orderDate;

        /// <summary>
        /// 得到所有所有的帐套数据
        /// </summary>
        public static DataTable MobileAccountList
        {
            get
            {
                // Nothing is cached: each read asks Account.CreateAccount for the current login
                // account type and fetches the list again.
                return Account.CreateAccount(App.LoginAccountTtype).GetAccountDBList(true);
            }
        }


        /// <summary>
        /// 得到帐套的类型
        /// </summary>
        public static string getVersion(string dbName)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" select top 1 ztType  from MB_GraspcwZt");
            // Quotes in dbName are doubled to keep it inside the literal, and a null name searches
            // for an empty one.
            sql.Append(" where dbname = '"+(dbName ?? "").Replace("'", "''")+"'");
            object obj = DbHelperSQL.MasterDbHelper().GetSingle(sql.ToString());//查询数据有效期
            if (obj != null)
            {
                return obj.ToString();
            }            
            else
            {
                return String.Empty;
            }
        }


        public static string WriteSoftWareInfo(string filePath, Hashtable serverInfo, int type)
        {
            try
            {
                string errorMsg = "";
                XmlDocument doc = new XmlDocument();
                // With XmlResolver set to null, Load does not fetch external DTDs or entities
                // referenced by the file.
                doc.XmlResolver = null;
                doc.Load(filePath);

                // Only the two enum values are handled, and any other type just saves the loaded
                // document back. Each value is encoded with Encrypt.Encode and written into the
                // first element with its tag name.
                switch (type)
                {
                    //写入版本信息
                    case (int)WriteSoftWareInfoNameEnums.SoftVersion:
                        doc.GetElementsByTagName("softtype").Item(0).InnerText = Encrypt.Encode(serverInfo["softtype"].ToString());
                        doc.GetElementsByTagName("softvertion").Item(0).InnerText = Encrypt.Encode(serverInfo["softvertion"].ToString());
                        break;
                    //写入服务器的IP地址，注册信息等
                    case (int)WriteSoftWareInfoNameEnums.RegInfo:
                        doc.GetElementsByTagName("hardwarekey").Item(0).InnerText = Encrypt.Encode(serverInfo["hardwarekey"].ToString());
                        doc.GetElementsByTagName("usernum").Item(0).InnerText = Encrypt.Encode(serverInfo["usernum"].ToString());
                        doc.GetElementsByTagName("cardnum").Item(0).InnerText = Encrypt.Encode(serverInfo["cardnum"].ToString());
                        doc.GetElementsByTagName("cardpwd").Item(0).InnerText = Encrypt.Encode(serverInfo["cardpwd"].ToString());
                        doc.GetElementsByTagName("dognum").Item(0).InnerText = Encrypt.Encode(serverInfo["dognum"].ToString());
                        break;
                }
                doc.Save(filePath);
                return errorMsg;
            }
            catch (Exception ex)
            {
                // A missing element (Item(0) is null) or a missing key in serverInfo throws inside
                // the try and ends up here. In that case the file is not saved and the exception
                // message is returned. Success returns an empty string.
                return ex.Message;
            }
        }



    }
}
