/*
 * Tests how PropertyBool survives a serialize round trip, how a definition and a template's copy
 * are blended, and which value indexes are accepted and shown. Most properties come from Bool,
 * which starts them with no values, and results are checked through Get, Pack and GetDisplayValue.
 */
using System;
using System.Linq;
using LANNETEC.Engine;
using Xunit;
using static LANNETEC.Tests.Project;

namespace LANNETEC.Tests
{
    /// <summary>The property model: what an attribute keeps, how a template's copy is blended, value indexes.</summary>
    public class PropertyTests : ProjectTest
    {
        [Fact]
        public void PropertyBool_Serialized_KeepsSettingsDefaultAndValues()
        {
            PropertyBool p = Bool("PB Name", "pb_name", true, 3);
            p.Description = "PB desc";
            p.Category = "PB cat";
            p.ExposeToTemplates = false;
            p.ValuePropagation = "pb_other";
            p.Set(false, 0);
            p.Set(true, 2);

            PropertyBool back = (PropertyBool)PropertyBase.FromSerialized(BoolType, p.ToSerialized(BoolType));

            Assert.Equal(new object[] { "PB Name", "pb_name", "PB desc", "PB cat", false, true, 3, "pb_other" },
                new object[] { back.Name, back.MachineName, back.Description, back.Category, back.ExposeToTemplates, back.ExposeToInstances, back.ValueCount, back.ValuePropagation });
            Assert.True(back.DefaultValue);
            // Index 1 was never set, so Get falls back to the default true.
            Assert.Equal(new[] { false, true, true }, new[] { back.Get(0), back.Get(1), back.Get(2) });
            // Pack lists only the values that were set, as index and value pairs, so index 1 is
            // missing.
            Assert.Equal(new[] { "0", "False", "2", "True" }, back.Pack());
        }

        [Fact]
        public void PropertyBase_Blend_TakesDefinitionSettingsAndKeepsTemplateValues()
        {
            PropertyBool definition = Bool("PB New", "pb_blend", true, 2);
            definition.Description = "New text";
            PropertyBool copy = Bool("PB Old", "pb_blend", false, 2);
            copy.Set(false, 0);

            // With false, the copy keeps its own values: index 0 stays false, while the unset
            // index 1 takes the definition's default true.
            PropertyBool kept = (PropertyBool)PropertyBase.Blend(Record(definition), Record(copy), false);
            PropertyBool fresh = (PropertyBool)PropertyBase.Blend(Record(definition), Record(copy), true);

            Assert.Equal(new object[] { "PB New", "New text", true }, new object[] { kept.Name, kept.Description, kept.DefaultValue });
            Assert.Equal(new[] { false, true }, new[] { kept.Get(0), kept.Get(1) });
            Assert.Equal(new[] { true, true }, new[] { fresh.Get(0), fresh.Get(1) });
            // Records of different property types do not blend, and Blend returns null.
            Assert.Null(PropertyBase.Blend(Record(definition), Record(copy, "LANNETEC.Engine.PropertyOther"), false));
        }

        [Fact]
        public void PropertyBool_Index_AnyForUnlimitedElseInRange_AndDisplayValue()
        {
            // A value count of 0 allows any index, which is why Set at index 7 works.
            PropertyBool unlimited = Bool("PB Any", "pb_any", false, 0);
            unlimited.Set(true, 7);
            PropertyBool two = Bool("PB Two", "pb_two", false, 2);
            two.Set(true, 1);
            PropertyBool many = Bool("PB Many", "pb_many", true, 12);
            // A new property, as the type picker creates it, has no values yet.
            PropertyBool created = new PropertyBool();
            // Set without an index writes index 0, as the packed pair "0", "True" shows.
            created.Set(true);
            Assert.Equal(new[] { "0", "True" }, created.Pack());

            Assert.Equal(new[] { true, false }, new[] { unlimited.Get(7), unlimited.Get(3) });
            // With a count of 2, only indexes 0 and 1 are valid, so index 2 and index -1 throw.
            Assert.Throws<Exception>(() => two.Set(true, 2));
            Assert.Throws<Exception>(() => two.Get(-1));
            Assert.Equal("False, True", two.GetDisplayValue(true));
            // With true, the display stops after ten values and adds "..."; with false, all twelve
            // are shown.
            Assert.Equal(string.Join(", ", Enumerable.Repeat("True", 10)) + "...", many.GetDisplayValue(true));
            Assert.Equal(string.Join(", ", Enumerable.Repeat("True", 12)), many.GetDisplayValue(false));
            Assert.Equal("False, False, False, False, False, False, False, True, False, False...", unlimited.GetDisplayValue(true));
        }
    }
}
