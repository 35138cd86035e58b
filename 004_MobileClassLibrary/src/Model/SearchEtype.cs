/*
 * Search criteria that extend SearchMore with a database name and an ifDeleted flag, where 0 means
 * not deleted and 1 deleted, each kept in a plain backing field.
 */
namespace Model
{
    public class SearchEtype: SearchMore
    {
        private string _DbName;
        /// <summary>
        /// 供应商数据库名
        /// </summary>
        public string DbName
        {
            set { _DbName = value; }
            get { return _DbName; }
        }

        ///<summary>
        ///(假删除)0不删除,1删除
        ///</summary>
        private int _ifDeleted;
        public int ifDeleted
        {
            set { _ifDeleted = value; }
            get { return _ifDeleted; }
        }
        public SearchEtype()
        { }


    }
}
