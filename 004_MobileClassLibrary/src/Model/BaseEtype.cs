/*
 * Holds a type record as four plain strings (parent id, type id, user code and full name) with no
 * checks; unset values stay null.
 */
namespace Model
{
    public class BaseEtype
    {
        private string _parid;

        public string Parid
        {
            get { return _parid; }
            set { _parid = value; }
        }

        private string _typeid;

        public string TypeID
        {
            get { return _typeid; }
            set { _typeid = value; }
        }

        private string _usercode;

        public string UserCode
        {
            get { return _usercode; }
            set { _usercode = value; }
        }
        
        private string _fullname;

        public string FullName
        {
            get { return _fullname; }
            set { _fullname = value; }
        }
        
    }
}
