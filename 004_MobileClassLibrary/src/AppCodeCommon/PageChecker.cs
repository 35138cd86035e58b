using System;
using System.Text.RegularExpressions;
using System.Web.UI.MobileControls;
using MobileClassLibrary;

namespace AppCodeCommon
{
    /// <summary>
    /// 页面输入检查：每个检查不通过时抛出异常，异常消息即显示给用户的提示
    /// </summary>
    public class PageChecker
    {
        /// <summary>
        /// A plain Exception is thrown whose message is the text shown to the user.
        /// </summary>
        public static void ThrowException(string message)
        {
            throw new Exception(message);
        }

        public static void ThrowException(bool condition, string message)
        {
            if (condition)
            {
                ThrowException(message);
            }
        }

        /// <summary>
        /// 控件内容不能为空
        /// </summary>
        public static void CheckEmptyField(TextControl control, string fieldName)
        {
            BillOperation.IsNotNull(control.Text.Trim(), fieldName);
        }

        /// <summary>
        /// 选择类控件（经手人、往来单位、仓库等）内容不能为空
        /// </summary>
        public static void CheckTextCtrEmpty(TextControl control, string fieldName)
        {
            // This runs the same emptiness check as CheckEmptyField.
            CheckEmptyField(control, fieldName);
        }

        /// <summary>
        /// 已选择的基本资料不能为空
        /// </summary>
        public static void CheckNull(object value, string fieldName)
        {
            ThrowException(value == null, "请选择" + fieldName);
        }

        /// <summary>
        /// 内容长度不能少于 minLength 个字符
        /// </summary>
        public static void CheckFieldLength(TextControl control, string fieldName, int minLength)
        {
            // Length is counted after trimming, so surrounding spaces do not count. A minLength of
            // 0 always passes.
            ThrowException(control.Text.Trim().Length < minLength, string.Format("{0}不能少于{1}位", fieldName, minLength));
        }

        public static void CheckIsValidEmail(TextControl control, string fieldName)
        {
            // Emptiness is checked first, so an empty field gets the empty-field message instead
            // of the format message.
            CheckEmptyField(control, fieldName);
            ThrowException(!Regex.IsMatch(control.Text.Trim(), @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$"), fieldName + "格式不正确");
        }

        public static void CheckSameFields(TextControl first, TextControl second, string message)
        {
            // Texts are compared untrimmed and case-sensitively, so a trailing space makes them
            // differ.
            ThrowException(first.Text != second.Text, message);
        }

        public static void CheckNumberField(TextControl control, string fieldName)
        {
            BillOperation.IsNumber(control.Text.Trim(), fieldName);
        }

        public static void CheckIsValidDate(TextControl control)
        {
            CheckIsValidDate(control.Text.Trim());
        }

        public static void CheckIsValidDate(string date)
        {
            // An empty date fails here without Common.CheckDate being called.
            ThrowException(string.IsNullOrEmpty(date) || !Common.CheckDate(date), "日期格式不正确：" + date);
        }

        public static void CheckStartAndEndDates(TextControl startDate, TextControl endDate)
        {
            // Convert.ToDateTime throws on invalid text, so both dates should pass
            // CheckIsValidDate first. Equal dates pass.
            ThrowException(Convert.ToDateTime(startDate.Text.Trim()) > Convert.ToDateTime(endDate.Text.Trim()), "开始日期不能大于结束日期");
        }

        public static void CheckOrderPtypeControl(TextControl control)
        {
            BillOperation.CheckData(control.Text.Trim(), "商品");
        }

        public static void CheckOrderQtyControl(TextControl control)
        {
            BillOperation.CheckData(control.Text.Trim(), "数量");
        }

        public static void CheckOrderPriceControl(TextControl control)
        {
            BillOperation.CheckData(control.Text.Trim(), "价格");
        }

        public static void CheckOrderDiscountControl(TextControl control)
        {
            BillOperation.CheckData(control.Text.Trim(), "折扣");
        }
    }
}
