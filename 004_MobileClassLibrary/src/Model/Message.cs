/*
 * Maps an index to one of three fixed labels set in the constructor; indexes 0 to 2 return a
 * label, and any other index throws ArgumentOutOfRangeException.
 */
using System.Collections.Generic;
using System.Web;

namespace Model
{
    public class Message
    {
        private List<string> err = new List<string>();

        public Message()
        {
            err.Add("试用版用户");
            err.Add("老用户");
            err.Add("新用户");
        }

        public string ShowMess(int index)
        {
            string mess = "";
            mess = err[index].ToString();
            return mess;
        }
    }

}
