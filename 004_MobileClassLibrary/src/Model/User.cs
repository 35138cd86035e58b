/*
 * User adds a type ID, user code and full name to the inherited MBConfig defaults, so one object
 * carries both identity and default settings.
 */
namespace Model
{
    public class User : MBConfig
    {

        private string typeId;
        public string TypeId
        {
            get { return typeId; }
            set { typeId = value; }
        }
        
        private string userCode;
        public string UserCode
        {
            get { return userCode; }
            set { userCode = value; }
        }

        private string fullName;
        public string FullName
        {
            get { return fullName; }
            set { fullName = value; }
        }
    }
}
