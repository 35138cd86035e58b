/*
 * Wraps the daily check in ProductCommon.BasicUser.EverydayValidate, which every method here calls
 * with a remind window of RemindDay and a bill limit of 50. The MsgType it returns is turned
 * either into a yes/no answer or into text built by Model.Messages.ShowMsg. SendTestEnddate reads
 * and decodes a single enddate value from Mb_StartEnddate. GetBaseInfo returns registration
 * details for the logged-in account type.
 */
namespace MobileClassLibrary
{
    /// <summary>
    /// 验证信息
    /// </summary>
    public class Validates
    {
        /// <summary>
        /// Passed as the remindday argument on every call to EverydayValidate in this class.
        /// </summary>
        static int RemindDay = 10;

        public static string SendTestEnddate()
        {
            object enddate = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle("select enddate from Mb_StartEnddate");
            if (enddate != null)
            {
                // Both a null result and one that Common.HasValue rejects give an empty string;
                // otherwise the stored text is passed through Encrypt.Decode.
                if (!Common.HasValue(enddate))
                {
                    return "";
                }
                string d = DBUtility.Encrypt.Decode(enddate.ToString());
                return d;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <returns></returns>
        private static string ValidateBill()
        {
            ProductCommon.BasicUser us = new ProductCommon.BasicUser();
            int getremindday = 0;

            MsgType msg = Validates.EverydayValidate(RemindDay, 50, ref getremindday);
            string msgres = "";
            // Only these four results produce text; any other result, formaldaypass included,
            // leaves msgres empty.
            if (msg == MsgType.trialdaypass
                || msg == MsgType.trialnumpass
                || msg == MsgType.error
                || msg == MsgType.notRegisterUser)
            {
                Model.Messages m = new Model.Messages();
                msgres = m.ShowMsg(msg, getremindday);
            }
            return msgres;
        }

        /// <summary>
        /// 验证单据
        /// </summary>
        /// <returns></returns>
        public static bool IsValidBill()
        {
            string result = "";
            result = ValidateBill();
            // A non-empty message is shown with Common.MessageBox, and true is returned, so true
            // here means a blocking message was shown.
            bool flag = result != "";
            if (flag)
            {
                Common.MessageBox(result);
            }
            return flag;
        }


        /// <summary>
        /// 商用正式版验证是否过期
        /// </summary>
        /// <returns></returns>
        public static bool FormalPassValidate()
        {
            int getremindday = 0;

            MsgType msg = Validates.EverydayValidate(RemindDay, 50, ref getremindday);
            // Only formaldaypass counts here; the four results that block bills in ValidateBill
            // give false.
            return msg == MsgType.formaldaypass;
        }

        /// <summary>
        /// 取得验证信息，商用正式版过期时，设置过期信息
        /// </summary>
        /// <returns></returns>
        public static string GetValidateMsg()
        {
            int getremindday = 0;
            Model.Messages m = new Model.Messages();
            // Unlike ValidateBill, this passes every result to ShowMsg, including results that do
            // not block bills.
            string msgres = m.ShowMsg(Validates.EverydayValidate(RemindDay, 50, ref getremindday), getremindday);
            return msgres;
        }

        /// <summary>
        /// 取得账套的基本信息（联系人，联系地址，机器码等等）
        /// </summary>
        /// <returns></returns>
        public static Model.BaseReg GetBaseInfo()
        {
            Model.BaseReg modelRes = Account.CreateAccount(App.LoginAccountTtype).GetRegBaseInfo();
            return modelRes;
        }

        /// <summary>
        /// 验证体验版是否到期，单据是否超过限制
        /// </summary>
        /// <param name="remindday"></param>
        /// <param name="billcount"></param>
        /// <param name="getremindday"></param>
        /// <returns></returns>
        public static MsgType EverydayValidate(int remindday, int billcount, ref int getremindday)
        {
            ProductCommon.BasicUser b = new ProductCommon.BasicUser();
            string d = Account.CreateAccount(App.LoginAccountTtype).getProductDogNo();
            // getremindday is filled by the BasicUser call and handed back to the caller through
            // ref.
            MsgType m = b.EverydayValidate(remindday, billcount, ref getremindday);
            return m;
        }
    }
}
