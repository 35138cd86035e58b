/*
 * Carries the fields of a search: an operator id, parent id, user code, full name and the two
 * values SzPEntryCode and SzKtypeId. Every property is a plain get/set over its own field with no
 * defaults, so unset values stay null.
 */
using System.Web;

namespace Model
{
    public class SearchKtype
    {
        private string operatorID;

        public string OperatorID
        {
            get { return operatorID; }
            set { operatorID = value; }
        }

        private string parid;

        public string Parid
        {
            get { return parid; }
            set { parid = value; }
        }

        private string usercode;

        public string Usercode
        {
            get { return usercode; }
            set { usercode = value; }
        }

        private string fullname;

        public string Fullname
        {
            get { return fullname; }
            set { fullname = value; }
        }

        private string szPEntryCode;

        public string SzPEntryCode
        {
            get { return szPEntryCode; }
            set { szPEntryCode = value; }
        }

        private string szKtypeId;

        public string SzKtypeId
        {
            get { return szKtypeId; }
            set { szKtypeId = value; }
        }

     
    }
}
