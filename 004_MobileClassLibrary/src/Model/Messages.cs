/*
 * Looks up prompt text for a MsgType. The constructor fills a dictionary with fixed texts, and
 * ShowMsg first writes the day count into the two countdown texts before it reads. ServerMsg and
 * ClientMsg add nothing to this.
 */
using System.Collections.Generic;
using System.Web;
using MobileClassLibrary;

namespace Model
{
    /// <summary>
    /// 提示信息实体
    /// </summary>
    public class Messages
    {
        private Dictionary<MsgType,string> msg = new Dictionary<MsgType,string>();

        public Messages()
        {
            msg.Add(MsgType.error,"出现未知错误！");
            msg.Add(MsgType.formaldaypass,"正式版已经过期，为了不影响你的操作，请尽快充值！");
            // formalable and olduser map to empty strings, so ShowMsg returns "" for them.
            msg.Add(MsgType.formalable,"");
            msg.Add(MsgType.olduser, "");
            msg.Add(MsgType.trialnumpass,"对不起，您不能录入单据，试用版客户单据超过50条，请注册正版");
            msg.Add(MsgType.trialdaypass,"对不起，您不能录入单据，试用版客户试用天数已到，请注册正版");
            msg.Add(MsgType.trialable,"您正在使用试用版，可以录单50条，试用时间为60天，为了不影响你的操作,请注册正版");
            msg.Add(MsgType.trialnumless, "您的可录入单据数小于10条，请注册正版!");
        }

        //提示信息
        public string ShowMsg(MsgType msgtype,int remindday)
        {
            // The constructor does not add formaldayless or trialdaysless; this switch adds or
            // overwrites them with remindday formatted in, e.g. 5 gives the text with 5 days. For
            // other types remindday is ignored, and a type with no entry makes the indexer throw
            // KeyNotFoundException.
            switch(msgtype)
            {
                case MsgType.formaldayless:
                    msg[MsgType.formaldayless] = string.Format("你使用的正式版还有{0}天到期，请尽快充值！",remindday);
                    break;
                case MsgType.trialdaysless:
                    msg[MsgType.trialdaysless] = string.Format("您使用的试用版还有{0}天到期，请尽快注册正版!",remindday);
                    break;
            }
            return  msg[msgtype].ToString();
        }

    }

    //对应服务端的错误信息
    public class ServerMsg : Messages
    {
        public ServerMsg()
        { 
        }
    }
    //对应客户端的错误信息
    public class ClientMsg : Messages
    {
        public ClientMsg()
        {
        }
    }
}
