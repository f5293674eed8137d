/*
 * Exercises WebHelper, which binds a model to Web Forms controls by control ID. The tests expect a
 * prefix (txt, ddl, chk, or sc before one of them) to be cut from the ID, with the rest naming the
 * model property. Values go from model to control with SetControlValue and back with
 * SetModelValue, and a Page serves as the container whose children a call walks.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using BraraVik;
using Stubs;
using Xunit;

namespace BraraVik.Tests
{
    /// <summary>
    /// Model whose property names match the control IDs once their prefix is cut.
    /// </summary>
    public class Person
    {
        private string _code;
        public string Name { get; set; }
        public int Age { get; set; }
        public string Dept { get; set; }
        public string dept { get; set; } // lower-case on purpose: the "ddl" prefix is cut by its length
        public string Active { get; set; }
        public DateTime? Birthday { get; set; }
        public string Code
        {
            get { return _code; }
            set
            {
                // The setter rejects "x" with ModelException, letting a test check how
                // SetModelValue reports a model's own message.
                if (value == "x")
                    throw new ModelException("不能为x");
                _code = value;
            }
        }
    }

    public class WebHelperTests
    {
        /// <summary>
        /// Two items with values a and b, so tests can select either value.
        /// </summary>
        private static DropDownList Ddl(string id)
        {
            var ddl = new DropDownList { ID = id };
            ddl.Items.Add(new ListItem("A", "a"));
            ddl.Items.Add(new ListItem("B", "b"));
            return ddl;
        }

        [Fact]
        public void SetControlValue_binds_model_into_inputs()
        {
            var model = new Person { Name = "Ann", Dept = "b", Active = "1", Birthday = new DateTime(2026, 12, 13) };
            var txt = new TextBox { ID = "txtName" };
            var ddl = Ddl("ddlDept");
            var chk = new CheckBox { ID = "chkActive" };
            var date = new GMDatePicker { ID = "txtBirthday" };

            WebHelper.SetControlValue(model, txt);
            WebHelper.SetControlValue(model, ddl);
            WebHelper.SetControlValue(model, chk);
            WebHelper.SetControlValue(model, date, "yyyy-MM-dd");

            Assert.Equal("Ann", txt.Text);
            Assert.Equal("b", ddl.SelectedValue);
            // Active "1" is expected to check the box, and the format string turns Birthday into
            // yyyy-MM-dd text on the date picker.
            Assert.True(chk.Checked);
            Assert.Equal("2026-12-13", date.DateString);
        }

        [Fact]
        public void SetControlValue_binds_a_single_value()
        {
            var txt = new TextBox { ID = "txtName" };
            var ddl = Ddl("ddlDept");
            var chk = new CheckBox { ID = "chkActive", Checked = true };
            var date = new GMDatePicker { ID = "txtBirthday" };

            WebHelper.SetControlValue("Bo", txt);
            WebHelper.SetControlValue("b", ddl);
            // Here a bare value is passed instead of a model, and "0" is expected to clear a box
            // that starts checked.
            WebHelper.SetControlValue("0", chk);
            WebHelper.SetControlValue("2026-01-02", date);

            Assert.Equal("Bo", txt.Text);
            Assert.Equal("b", ddl.SelectedValue);
            Assert.False(chk.Checked);
            Assert.Equal("2026-01-02", date.DateString);
        }

        [Fact]
        public void Unsupported_control_is_refused()
        {
            // A Label has no supported mapping, so each of the three entry points is expected to
            // throw the same message.
            var label = new Label { ID = "lblName" };
            Assert.Equal("不支持的类型", Assert.Throws<Exception>(() => WebHelper.SetControlValue(new Person(), label)).Message);
            Assert.Equal("不支持的类型", Assert.Throws<Exception>(() => WebHelper.SetControlValue("x", label)).Message);
            Assert.Equal("不支持的类型", Assert.Throws<Exception>(() => WebHelper.SetModelValue(new Person(), label)).Message);
        }

        [Fact]
        public void SetModelValue_reads_inputs_into_model()
        {
            var model = new Person { Active = "1", Birthday = DateTime.Now };
            // Cutting the three-letter prefix from "ddldept" leaves "dept", so the lower-case
            // property receives the value rather than Dept.
            var ddl = Ddl("ddldept");
            ddl.SelectedValue = "b";

            WebHelper.SetModelValue(model, new TextBox { ID = "txtName", Text = "Cy" });
            WebHelper.SetModelValue(model, new TextBox { ID = "txtAge", Text = "42" });
            WebHelper.SetModelValue(model, ddl);
            // An unchecked box writes "0" over the "1" already there, and an empty DateString sets
            // the nullable Birthday to null.
            WebHelper.SetModelValue(model, new CheckBox { ID = "chkActive" });
            WebHelper.SetModelValue(model, new GMDatePicker { ID = "txtBirthday" });

            Assert.Equal("Cy", model.Name);
            Assert.Equal(42, model.Age);
            Assert.Equal("b", model.dept);
            Assert.Equal("0", model.Active);
            Assert.Null(model.Birthday);

            WebHelper.SetModelValue(model, new CheckBox { ID = "chkActive", Checked = true });
            WebHelper.SetModelValue(model, new GMDatePicker { ID = "txtBirthday", DateString = "2026-12-13" });
            Assert.Equal("1", model.Active);
            Assert.Equal(new DateTime(2026, 12, 13), model.Birthday);
        }

        [Fact]
        public void SetModelValue_errors_carry_the_label()
        {
            var model = new Person();
            var age = new TextBox { ID = "txtAge", Text = "abc" };
            var code = new TextBox { ID = "txtCode", Text = "x" };

            // A label's trailing colon, full-width or ASCII, is dropped. "年龄：" plus a conversion
            // failure gives "年龄 类型错误", while "代码:" goes straight before the ModelException
            // message, giving "代码不能为x".
            Assert.Equal("年龄 类型错误", Assert.Throws<Exception>(() => WebHelper.SetModelValue(model, age, "年龄：")).Message);
            Assert.Equal("代码不能为x", Assert.Throws<Exception>(() => WebHelper.SetModelValue(model, code, "代码:")).Message);
            // Without a label, the FormatException from the conversion comes through as it is.
            Assert.Throws<FormatException>(() => WebHelper.SetModelValue(model, age));
        }

        [Fact]
        public void SC_prefixed_controls_bind_both_ways()
        {
            var model = new Person { Name = "Di", Age = 7 };
            var ddl = Ddl("scddlDept");
            var page = new Page();
            var name = new TextBox { ID = "sctxtName" };
            var age = new TextBox { ID = "sctxtAge" };
            page.Controls.Add(name);
            page.Controls.Add(age);

            // Given the Page, the sc-prefixed text boxes inside it are filled, and Age 7 becomes
            // the text "7".
            WebHelper.SetSCControlValue(model, page);
            Assert.Equal("Di", name.Text);
            Assert.Equal("7", age.Text);

            model.Dept = "b";
            // A single sc-prefixed control works without a container; cutting "scddl" reaches
            // Dept.
            WebHelper.SetSCControlValue(model, ddl);
            Assert.Equal("b", ddl.SelectedValue);

            name.Text = "Ed";
            age.Text = "8";
            ddl.SelectedValue = "a";
            WebHelper.SetSCModelValue(model, page);
            WebHelper.SetSCModelValue(model, ddl);
            Assert.Equal("Ed", model.Name);
            Assert.Equal(8, model.Age);
            Assert.Equal("a", model.Dept);
        }

        [Fact]
        public void ClearControlValue_empties_and_enables_text_boxes()
        {
            var page = new Page();
            var name = new TextBox { ID = "txtName", Text = "Fay", Enabled = false };
            // Person has no Other property, so this box is expected to keep its text.
            var other = new TextBox { ID = "txtOther", Text = "keep" };
            page.Controls.Add(name);
            page.Controls.Add(other);

            // Only boxes that match a model property are emptied, and a disabled one is enabled
            // again.
            WebHelper.ClearControlValue(new Person(), page);

            Assert.Equal("", name.Text);
            Assert.True(name.Enabled);
            Assert.Equal("keep", other.Text);
        }

        [Fact]
        public void BindDDL_fills_the_list()
        {
            var data = new[] { new { Id = "1", Title = "One" }, new { Id = "2", Title = "Two" } };
            var plain = new DropDownList();
            var withDefault = new DropDownList();

            // The six-argument form takes the text field, then the value field, and the nulls add
            // no leading item.
            WebHelper.BindDDL(plain, data, "Title", "Id", null, null);
            // The four-argument form takes the value field first, so Id gives the values and Title
            // the text. A placeholder with an empty value is inserted at index 0, so two rows make
            // three items.
            WebHelper.BindDDL(withDefault, data, "Id", "Title");

            Assert.Equal(2, plain.Items.Count);
            Assert.Equal("One", plain.Items[0].Text);
            Assert.Equal("1", plain.Items[0].Value);
            Assert.Equal(3, withDefault.Items.Count);
            Assert.Equal("请选择", withDefault.Items[0].Text);
            Assert.Equal("", withDefault.Items[0].Value);
            Assert.Equal("Two", withDefault.Items[2].Text);
            Assert.Equal("2", withDefault.Items[2].Value);
        }
    }
}
