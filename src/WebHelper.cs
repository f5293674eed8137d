/*
 * Copies values between ASP.NET Web Forms controls and model properties by naming convention: a
 * control ID is a type prefix ("txt", "ddl", "chk"), optionally preceded by "sc", followed by the
 * property name. The public SetControlValue and SetModelValue overloads funnel into private
 * dispatchers. These switch on the control's runtime type name and call per-type helpers, which
 * cut the prefix off the ID and read or write through PropertyHelper. Uploads are stored as bytes
 * on the model or saved to disk, with the path written back. Other members locate controls under a
 * master page, fill drop-down lists and build the application's root URL.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Reflection;
using System.Collections;
using System.Text.RegularExpressions;

namespace BraraVik
{
    /// <summary>
    /// Every member is static and acts only on the page, control and model passed in, or on the
    /// current HttpContext.
    /// </summary>
    public static class WebHelper
    {
        #region 页面值绑定


        #region 绑定控件

        /// <summary>
        /// 设置控件的值
        /// </summary>
        /// <param name="model">数据Model</param>
        ///<param name="tb">输入控件</param>
        public static void SetControlValue(string model, Control tb)
        {
            if (tb == null)
            { return; }

            // Matches the exact short type name, so a subclass of TextBox falls to the default
            // branch and throws, while any class named GMDatePicker is accepted. Here model is the
            // value itself, not an object to read from, and unlike the object overloads,
            // FileUpload also throws.
            switch (tb.GetType().Name)
            {
                case "TextBox":
                    SetControlValueTxt(model, tb, "txt");

                    break;
                case "DropDownList":
                    SetControlValueDdl(tb, model);

                    break;
                case "CheckBox":
                    SetControlValueChk(model, tb);
                    break;
                case "GMDatePicker":
                    SetControlValueGMDatePicker(model, tb);
                    break;
                default:
                    throw new Exception("不支持的类型");
            }
        }


        /// <summary>
        /// 设置控件的值
        /// </summary>
        /// <param name="model">数据Model</param>
        ///<param name="tb">输入控件</param>
        public static void SetControlValue(object model, Control tb)
        {
            SetControlValue(model, tb, string.Empty, null);
        }

        public static void SetControlValue(object model, Control tb, string format)
        {
            SetControlValue(model, tb, string.Empty, format);
        }


        /// <summary>
        /// 设置带SC前缀的输入控件
        /// </summary>
        /// <param name="model">数据Model</param>
        ///<param name="tb">输入控件</param>
        public static void SetSCControlValue(object model, Control tb)
        {
            SetSCControlValue(model, tb, null);
        }


        /// <summary>
        /// 设置带SC前缀的输入控件
        /// </summary>
        /// <param name="model">数据Model</param>
        /// <param name="tb">输入控件</param>
        public static void SetSCControlValue(object model, Control tb, string format)
        {
            SetControlValue(model, tb, "sc", format);
        }


        /// <summary>
        /// A null model or control is ignored silently. FileUpload is accepted but left untouched,
        /// because an upload control cannot be pre-filled.
        /// </summary>
        private static void SetControlValue(object model, Control tb, string prefix, string format)
        {
            if (tb == null || model == null)
            { return; }

            switch (tb.GetType().Name)
            {
                case "TextBox":
                    SetControlValueTxt(model, tb, prefix + "txt");
                    break;
                case "DropDownList":
                    SetControlValueDdl(model, tb, prefix + "ddl");
                    break;
                case "CheckBox":
                    SetControlValueChk(model, tb, prefix + "chk");
                    break;
                case "GMDatePicker":
                    SetControlValueGMDatePicker(model, tb, prefix + "txt", format);
                    break;
                case "FileUpload":
                    break;
                default:
                    throw new Exception("不支持的类型");
            }
        }

        private static void SetControlValueGMDatePicker(object model, Control tb, string prefix, string format)
        {
            // Only the prefix's length is used: ID "txtBirthday" with prefix "txt" reads property
            // "Birthday". The ID is assumed to begin with the prefix, and an ID shorter than the
            // prefix throws.
            string TBname = tb.ID.Substring(prefix.Length);
            string tempValue = PropertyHelper.GetString(model, TBname, format);
            PropertyHelper.SetProperty(tb, "DateString", tempValue);
        }

        private static void SetControlValueGMDatePicker(string model, Control tb)
        {
            string prefix = "txt";
            string TBname = tb.ID.Substring(prefix.Length);
            PropertyHelper.SetProperty(tb, "DateString", model);
        }

        private static void SetControlValueChk(object model, Control tb, string prefix)
        {
            string chkName = tb.ID.Substring(prefix.Length);
            string tempValue = PropertyHelper.GetString(model, chkName);
            bool chkValue = false;
            // Only the exact text "1" checks the box; null, "0" or anything else leaves it
            // unchecked. This matches the "1"/"0" that SetModelValueChk writes back.
            if (tempValue == "1")
            {
                chkValue = true;
            }
            PropertyHelper.SetProperty(tb, "Checked", chkValue);
        }

        private static void SetControlValueChk(string model, Control tb)
        {
            string prefix = "chk";
            string chkName = tb.ID.TrimStart(prefix.ToCharArray());
            bool chkValue = false;
            if (model == "1")
            {
                chkValue = true;
            }
            PropertyHelper.SetProperty(tb, "Checked", chkValue);
        }

        private static void SetControlValueDdl(object model, Control tb, string prefix)
        {
            string TBname = tb.ID.Substring(prefix.Length);
            string tempValue = PropertyHelper.GetString(model, TBname);

            SetControlValueDdl(tb, tempValue);
        }

        public static void SetControlValueDdl(Control tb, string tempValue)
        {
            DropDownList item = tb as DropDownList;
            ListItem li = item.Items.FindByValue(tempValue);
            if (li != null)
            {
                // The current selection is cleared first so that only the found item is selected,
                // since a DropDownList with more than one selected item fails when rendered. When
                // no item has the value, the selection is left as it was.
                item.SelectedIndex = -1;
                li.Selected = true;
            }
        }

        private static void SetControlValueTxt(object model, Control tb, string prefix)
        {
            string TBname = tb.ID.Substring(prefix.Length);
            string tempValue = PropertyHelper.GetString(model, TBname);
            PropertyHelper.SetProperty(tb, "Text", tempValue);
        }

        private static void SetControlValueTxt(string model, Control tb, string prefix)
        {
            string TBname = tb.ID.Substring(prefix.Length);
            PropertyHelper.SetProperty(tb, "Text", model);
        }

        #endregion

        #region 用控件中的值填充model

        /// <summary>
        /// 用控件中的值填充model
        /// </summary>
        /// <param name="model">数据Model</param>
        /// <param name="tb">控件名称</param>
        ///<returns></returns>
        public static string SetModelValue(object model, Control tb)
        {
            return SetModelValue(model, tb, string.Empty, null, null);
        }


        /// <summary>
        /// 用控件中的值填充model
        /// </summary>
        /// <param name="model">数据Model</param>
        /// <param name="tb">控件名称</param>
        /// <param name="msg">错误提示信息头</param>
        ///<returns></returns>
        public static string SetModelValue(object model, Control tb, string msg)
        {
            return SetModelValue(model, tb, string.Empty, msg, null);
        }

        public static string SetModelValue(object model, Control tb, string msg, string format)
        {
            return SetModelValue(model, tb, string.Empty, msg, format);
        }


        /// <summary>
        /// 用控件中的值填充model
        /// </summary>
        /// <param name="model">数据Model</param>
        /// <param name="tb">控件名称</param>
        public static void SetSCModelValue(object model, Control tb)
        {
            SetModelValue(model, tb, "sc", null, null);
        }

        private static string SetModelValue(object model, Control tb, string prefix, string lblname, string format)
        {
            // Returns null or throws. lblname, a field label such as "Name:", has a trailing ASCII
            // or full-width colon removed so it can head the error message.
            if (tb == null || model == null)
            { return null; }
            if (lblname != null)
            {
                lblname = lblname.TrimEnd(':', '：');
            }
            try
            {
                switch (tb.GetType().Name)
                {
                    case "TextBox":
                        SetModelValueTxt(model, tb, prefix + "txt");
                        break;
                    case "DropDownList":
                        SetModelValueDdl(model, tb, prefix + "ddl");
                        break;
                    case "CheckBox":
                        SetModelValueChk(model, tb, prefix + "chk");

                        break;
                    case "GMDatePicker":
                        SetModelValueGMDatePicker(model, tb, prefix + "txt");
                        break;
                    case "FileUpload":
                        // The upload control is matched with the "txt" prefix as well, so an ID
                        // like "txtPhoto" fills property "Photo".
                        SetModelValueFileUpload(model, tb, prefix + "txt", format);

                        break;
                    default:
                        throw new Exception("不支持的类型");
                }

                return null;
            }
            catch (Exception ex)
            {
                // Without a label, the original exception propagates unchanged. With one, it is
                // replaced by the label plus a generic type-error suffix, or plus the message of a
                // ModelException found as the inner exception. The new exception does not carry
                // the original as its inner exception.
                if (string.IsNullOrEmpty(lblname))
                    throw;

                string tipsMsg = " 类型错误";
                if (ex.InnerException is ModelException)
                {
                    tipsMsg = ex.InnerException.Message;
                }
                throw new Exception(lblname + tipsMsg);
            }
        }

        private static void SetModelValueFileUpload(object model, Control tb, string prefix, string format)
        {
            // format is "storage|name|directory", and the default keeps the bytes on the model.
            // With "DB", the bytes go to the property named after the control, and the client file
            // name goes to that name plus "SavePath". Otherwise the file is written to disk, and
            // the result replaces {0} in the directory. Name "SaveName" prefixes the checked
            // upload name with MineName.GetDateTimeDir(). "Random" uses MineName.GetDateTimePath()
            // plus the extension. Any other name is used literally plus the extension.
            if (string.IsNullOrEmpty(format))
            {
                format = @"DB|SaveName|FileUpload/{0}";
            }
            var TBname = tb.ID.Substring(prefix.Length);
            var fu = tb as FileUpload;
            // A format with fewer than three '|'-separated parts throws here.
            string saveType = format.Split('|')[0];
            string saveName = format.Split('|')[1];
            string saveDir = format.Split('|')[2];
            var bytes = fu.FileBytes;
            // When no file was posted the bytes are empty and the model is left unchanged.
            if (bytes != null && bytes.Length > 0)
            {
                if (saveType == "DB")
                {
                    saveDir = fu.FileName;
                    PropertyHelper.SetProperty(model, TBname, bytes);
                    TBname = TBname + "SavePath";
                }
                else
                {
                    string uploadName = GetUploadFileName(fu);
                    //再保存到指定路径
                    if (saveName == "SaveName")
                    {
                        saveName = MineName.GetDateTimeDir() + uploadName;
                    }
                    else if (saveName == "Random")
                    {
                        saveName = MineName.GetDateTimePath() + System.IO.Path.GetExtension(uploadName);
                    }
                    else
                    {
                        saveName = saveName + System.IO.Path.GetExtension(uploadName);
                    }

                    // For example, format "Disk|avatar|~/up/{0}" with upload "me.png" gives
                    // saveName "avatar.png" and saveDir "~/up/avatar.png". That path is mapped to
                    // a physical path, the file is saved there, and the virtual path is then
                    // stored on the model.
                    saveDir = string.Format(saveDir, saveName);

                    string path = tb.Page.Server.MapPath(saveDir);

                    DirectoryHelper.CreateDir(path);
                    fu.SaveAs(path);
                }
                //保存字节后，再保存文件路径
                PropertyHelper.SetProperty(model, TBname, saveDir);
            }


        }

        //网站会执行的文件类型，不能保存到网站目录下
        private static readonly string[] ServerExecutableExtensions = { ".aspx", ".asmx", ".ashx", ".asax", ".ascx", ".axd", ".master", ".config", ".svc", ".xamlx", ".cshtml", ".vbhtml", ".asp", ".asa", ".cer", ".cdx", ".shtml", ".shtm", ".stm", ".soap", ".rem", ".php" };

        /// <summary>
        /// Keeps only the part after the last '/', '\' or ':'. It rejects names that are empty
        /// after trimming surrounding whitespace and then dots, and names whose extension is in
        /// ServerExecutableExtensions. The extension is taken after trimming trailing dots and
        /// spaces, so "shell.ASPX ." yields ".ASPX", which matches case-insensitively and throws.
        /// The returned name keeps those trailing characters.
        /// </summary>
        private static string GetUploadFileName(FileUpload fu)
        {
            string name = fu.FileName ?? string.Empty;
            int index = name.LastIndexOfAny(new[] { '/', '\\', ':' });
            name = index >= 0 ? name.Substring(index + 1) : name;
            string extension = System.IO.Path.GetExtension(name.TrimEnd('.', ' '));
            if (name.Trim().Trim('.').Length == 0 || Array.Exists(ServerExecutableExtensions, e => e.Equals(extension, StringComparison.OrdinalIgnoreCase)))
            {
                throw new Exception("文件名无效");
            }
            return name;
        }



        private static void SetModelValueGMDatePicker(object model, Control tb, string prefix)
        {
            var TBname = tb.ID.Substring(prefix.Length);
            var tempValue = PropertyHelper.GetString(tb, "DateString");
            PropertyHelper.SetProperty(model, TBname, tempValue);
        }

        public static void SetModelValueChk(object model, Control tb, string prefix)
        {
            var TBname = tb.ID.Substring(prefix.Length);
            // Only the exact text "True" becomes "1"; anything else, including null, becomes "0".
            var tempValue = PropertyHelper.GetString(tb, "Checked");
            string value = "0";
            if (tempValue == "True")
            {
                value = "1";
            }
            PropertyHelper.SetProperty(model, TBname, value);
        }

        private static void SetModelValueDdl(object model, Control tb, string prefix)
        {
            var TBname = tb.ID.Substring(prefix.Length);
            // SelectedValue is copied as text, so an empty list or BindDDL's default item gives an
            // empty string.
            var TBValue = PropertyHelper.GetString(tb, "SelectedValue");
            PropertyHelper.SetProperty(model, TBname, TBValue);
        }

        private static void SetModelValueTxt(object model, Control tb, string prefix)
        {
            var TBname = tb.ID.Substring(prefix.Length);
            var TBValue = PropertyHelper.GetString(tb, "Text");
            PropertyHelper.SetProperty(model, TBname, TBValue);
        }
        #endregion

        #endregion
        #region 根据控件id获取控件

        public static Control GetContentPlace(Page p)
        {
            return GetContentPlace("ContentPlaceHolder1", p);
        }

        public static Control GetContentPlace(string name, Page p)
        {
            // Searches inside the page's first control. On a page with a master page that control
            // is the master; on other pages the name must be found under whatever control comes
            // first.
            return p.Controls[0].FindControl(name);
        }

        #endregion
        #region 辅助函数

        private static bool IsHaveAttr(ICollection keys, string attrName)
        {
            // Case-sensitive linear search; every key must be a string, or the cast in the foreach
            // throws.
            foreach (string key in keys)
            {
                if (key == attrName)
                {
                    return true;
                }
            }
            return false;
        }

        private static string GetBusinessName(Type modelType)
        {
            // The second namespace segment becomes "Business" and the type name's first letter
            // becomes "B", so "App.Model.MUser" gives "App.Business.BUser". A name without a dot
            // throws.
            string typeName = modelType.FullName;
            string[] typeNames = typeName.Split('.');
            typeNames[1] = "Business";
            for (int i = 0; i < typeNames.Length - 1; i++)
            {
                typeNames[i] = typeNames[i] + ".";
            }
            int lastIndex = typeNames.Length - 1;
            string lastItem = typeNames[lastIndex];
            lastItem = lastItem.Remove(0, 1).Insert(0, "B");
            typeNames[lastIndex] = lastItem;

            typeName = string.Join(string.Empty, typeNames);
            return typeName;

        }

        private static string GetNullableTypeName(string p)
        {
            // In "System.Nullable`1[[System.Int32, mscorlib, ...]]", the two '.' wildcards match
            // "[[" and the lazy match stops before the first comma, giving "Int32". Returns an
            // empty string when nothing matches.
            string pattern = "(?<=System.Nullable`1..System.).+?(?=,)";
            RegexOptions ro = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace;
            Regex r = new Regex(pattern, ro);
            //尝试匹配输入的字符串
            Match m = r.Match(p);

            return m.Value;
        }

        private static FieldInfo GetFieldInfo(object o, string fieldName)
        {
            // Includes non-public instance fields, but GetField searches only the runtime type, so
            // private fields declared on a base class are not found. A null object yields null.
            BindingFlags flag = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return GetFieldInfo(o, fieldName, flag);
        }

        private static FieldInfo GetFieldInfo(object o, string fieldName, BindingFlags bf)
        {
            if (o == null)
                return null;
            return o.GetType().GetField(fieldName, bf);
        }

        public static ControlCollection GetControlsInMaster(Page page)
        {
            return GetControlsInMaster(page, "form1", "ContentPlaceHolder1");
        }

        public static ControlCollection GetControlsInMaster(Page page, string formName, string formContentPlaceHolder)
        {
            // Only when the first control's type name is "mainmaster_master" does it walk down to
            // the named form and then the named content placeholder; both must exist, or the null
            // from FindControl throws. Any other page returns its own top-level controls.
            if (page.Controls[0].GetType().Name == "mainmaster_master")
            {
                return page.Controls[0].FindControl(formName).FindControl(formContentPlaceHolder).Controls;
            }
            else
            {
                return page.Controls;
            }
        }

        public static void ClearControlValue(object o, Page page)
        {
            if (o == null)
                return;
            var type = o.GetType();
            var PIs = type.GetProperties();
            foreach (var pi in PIs)
            {
                // Clears and re-enables each TextBox named "txt" plus a public property name of o.
                // Properties with no such control, or with a control of another type, are skipped,
                // and only o's type is used, not its values.
                string controlName = "txt" + pi.Name;
                Control c = page.FindControl(controlName);
                if (c == null)
                {
                    continue;
                }

                TextBox tb = c as TextBox;

                if (tb == null)
                {
                    continue;
                }
                tb.Enabled = true;
                tb.Text = "";



            }
        }

        public static void SetSCControlValue(object o, Page page)
        {
            if (o == null)
                return;
            var type = o.GetType();
            var PIs = type.GetProperties();
            foreach (var pi in PIs)
            {
                string controlName = "sctxt" + pi.Name;
                Control c = page.FindControl(controlName);
                if (c == null)
                {
                    continue;
                }

                TextBox tb = c as TextBox;

                if (tb == null)
                {
                    continue;
                }
                // Writes each property's value, turned to text by TypeHelper.GetString, into the
                // matching "sctxt" TextBox.
                tb.Text = TypeHelper.GetString(pi.GetValue(o, null));

            }
        }

        public static void SetSCModelValue(object o, Page page)
        {
            if (o == null)
                return;
            var type = o.GetType();
            var PIs = type.GetProperties();
            foreach (var pi in PIs)
            {
                string controlName = "sctxt" + pi.Name;
                var con = page.FindControl(controlName);
                if (con == null)
                {
                    continue;
                }
                // Each control found as "sctxt" plus a property name goes through the "sc"
                // dispatcher without a label. A conversion error therefore propagates unchanged
                // and stops the remaining properties.
                SetSCModelValue(o, con);

            }
        }





        #endregion
        #region 控件绑定函数

        /// <summary>
        /// 绑定选择列表的绑定源
        /// </summary>
        /// <param name="ddl">下拉列表</param>
        /// <param name="dataSource">需要绑定的数据源</param>
        /// <param name="textField">绑定的数据源上的字段名</param>
        /// <param name="valueField">绑定的数据源上的字段名</param>
        /// <param name="dtext">默认text</param>
        /// <param name="dvalue">默认value</param>
        public static void BindDDL(DropDownList ddl, object dataSource, string textField, string valueField, string dtext, string dvalue)
        {

            // Fields are set before DataBind. The default item is inserted after binding, since
            // binding normally replaces the list's items, and only when dtext is non-empty.
            ddl.DataValueField = valueField;
            ddl.DataTextField = textField;
            ddl.DataSource = dataSource;
            ddl.DataBind();
            if (!string.IsNullOrEmpty(dtext))
            {
                ddl.Items.Insert(0, new ListItem(dtext, dvalue));
            }
        }

        public static void BindDDL(DropDownList ddl, object dataSource, string valueField, string textField)
        {

            // This overload takes valueField before textField, the reverse of the six-argument
            // one, and adds a "请选择" item with an empty value at the top.
            BindDDL(ddl, dataSource, textField, valueField, "请选择", "");
        }

        #endregion
        #region 获取路径

        /// <summary>
        /// Determines whether the current browser connection is secured via SSL.
        /// </summary>
        /// <returns>A value indicating whether the current browser connection is secured via SSL.</returns>
        public static bool IsCurrentConnectionSecured()
        {
            bool flag = false;
            // Returns false when there is no current request, such as on a thread without an
            // HttpContext.
            if ((HttpContext.Current != null) && (HttpContext.Current.Request != null))
            {
                flag = HttpContext.Current.Request.IsSecureConnection;
            }
            return flag;
        }

        public static string GetWebApplicationRoot()
        {
            bool useSsl = IsCurrentConnectionSecured();
            return GetWebApplicationRoot(useSsl);
        }

        public static string GetWebApplicationRoot(bool useSsl)
        {
            // Needs a current request. HTTP_HOST includes the port when one was sent. A trailing
            // slash is dropped from the host before ApplicationPath is appended, and one is added
            // at the end. A root application therefore ends in a single slash, "/Shop" ends in
            // "/shop/", and the whole URL is lower-cased.
            string absUrl = (useSsl ? "https://" : "http://") + HttpContext.Current.Request.ServerVariables["HTTP_HOST"];
            if (absUrl.EndsWith("/")) absUrl = absUrl.Substring(0, absUrl.Length - 1);

            absUrl += HttpContext.Current.Request.ApplicationPath;

            if (!absUrl.EndsWith("/")) absUrl += "/";

            return absUrl.ToLowerInvariant();
        }

        #endregion
    }
}
