/*
 * Holds registration details as string properties: DogNum, software name, user code, company and
 * area names, address, phone number, contact person, e-mail, SeriaNo, ZCDate, UseDate and PcNum.
 * Every property only stores and returns its backing field, with no checks, trimming or
 * conversion, so any value, including null or empty, is kept as given.
 */
namespace Model
{
    public class BaseReg
    {
        private string _dognum;
        private string _softname;
        private string _usercode;
        private string _companyname;
        private string _areaname;
        private string _address;
        private string _telnumber;
        private string _linkman;
        private string _email;
        private string _SeriaNo;
        private string _ZCDate;
        private string _UseDate;
        private string _pcnum;

        /// <summary>
        /// PcNum is kept as a string, so any numeric meaning has to be parsed by the caller, and
        /// nothing here checks its format.
        /// </summary>
        public string PcNum
        {
            get { return _pcnum; }
            set { _pcnum = value; }
        }
        /// <summary>
        /// 加密锁号
        /// </summary>
        public string DogNum
        {
            get { return _dognum; }
            set { _dognum = value; }
        }
        /// <summary>
        /// 软件名称
        /// </summary>
        public string SoftName
        {
            get { return _softname; }
            set { _softname = value; }
        }
        public string UserCode
        {
            get { return _usercode; }
            set { _usercode = value; }
        }
        public string CompanyName
        {
            get { return _companyname; }
            set { _companyname = value; }
        }
        public string AreaName
        {
            get { return _areaname; }
            set { _areaname = value; }
        }
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }
        public string TelNumber
        {
            get { return _telnumber; }
            set { _telnumber = value; }
        }
        public string LinkMan
        {
            get { return _linkman; }
            set { _linkman = value; }
        }
        /// <summary>
        /// The property is named Emails, but it is backed by the single _email field, so it holds
        /// one string, not a collection.
        /// </summary>
        public string Emails
        {
            get { return _email; }
            set { _email = value; }
        }
        public string SeriaNo
        {
            get { return _SeriaNo; }
            set { _SeriaNo = value; }
        }
        /// <summary>
        /// ZCDate and UseDate are plain strings, and nothing here parses or checks them, so every
        /// writer and reader must agree on the text format.
        /// </summary>
        public string ZCDate
        {
            get { return _ZCDate; }
            set { _ZCDate = value; }
        }
        public string UseDate
        {
            get { return _UseDate; }
            set { _UseDate = value; }
        }
    }

}
