/*
 * Holds five strings, exposed as Parid, TypeID, UserCode, FullName and BarCode, each through a
 * property that stores and returns its backing field with no checks, so null or empty values pass
 * through unchanged.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Model
{
    public class BasePtype
    {
        private string _parid;
        private string _typeid;
        private string _usercode;
        private string _fullname;
        private string _barcode;

        public String Parid
        {
            set { _parid = value; }
            get { return _parid; }
        }
        public String TypeID
        {
            set { _typeid = value; }
            get { return _typeid; }
        }
        public String UserCode
        {
            set { _usercode = value; }
            get { return _usercode; }
        }
        public String FullName
        {
            set { _fullname = value; }
            get { return _fullname; }
        }
        public String BarCode
        {
            set { _barcode = value; }
            get { return _barcode; }
        }
    }
}
