/*
 * Exercises the library's non-UI helpers one behaviour at a time: special-character checks, XML
 * serialization and config singletons, logging, Uniformat code parsing, string and math
 * extensions, unit conversion, the observer and property-change bases, and placement spacing.
 * Several tests touch process-wide state, such as cached config instances and their files on disk,
 * the shared import-unit setting and the log4net repository. For that reason the assembly
 * attribute below turns off parallel test runs. Each test sets the shared values it depends on
 * before it asserts them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using log4net.Appender;
using SybeZa;
using SybeZa.Algorithm;
using SybeZa.CommonFunction;
using SybeZa.CommonFunction.Log;
using SybeZa.CommonFunction.Utils;
using SybeZa.DetermineStringValidity;
using SybeZa.ExtensionsSet;
using SybeZa.ImportUnit;
using SybeZa.LogTool;
using SybeZa.Units;
using SybeZa.XMLTool;
using Xunit;
using Convert = SybeZa.Units.Convert;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SybeZa.Tests
{
    /// <summary>
    /// A plain serializable shape for the SerializerFactory round trips: a string and an int, so a
    /// non-numeric Count can be written to force a load failure.
    /// </summary>
    public class Poco
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// A config type backed by the cached XMLConfigTemplate singleton; its default Value of 7 is
    /// what the tests expect whenever no readable file exists.
    /// </summary>
    public class TestSettings : XMLConfigTemplate<TestSettings>
    {
        public int Value { get; set; } = 7;
    }

    /// <summary>
    /// Uses the re-reading template variant, with Value defaulting to 0, so the tests can overwrite
    /// its file directly and see Instance pick up each new save.
    /// </summary>
    public class TestSettingsLive : XMLConfigTemplate_ReadFileEveryTime<TestSettingsLive>
    {
        public int Value { get; set; }
    }

    public class PlainTests
    {
        /// <summary>
        /// The assertions show Islegal returns true when the text contains a special character
        /// (exclamation mark, bracket, full-width comma) and false for text of letters, digits,
        /// hyphen and underscore only.
        /// </summary>
        [Fact]
        public void A1_Islegal()
        {
            Assert.True(DetermineSpecialCharacters.Islegal("a!b"));
            Assert.True(DetermineSpecialCharacters.Islegal("a[b"));
            Assert.True(DetermineSpecialCharacters.Islegal("墙，体"));
            Assert.False(DetermineSpecialCharacters.Islegal("Wall-01_A"));
        }

        [Fact]
        public void A2_SerializerFactory()
        {
            // Round trip through a string first, then through a file path, reusing the same
            // factory instance for every call.
            var factory = new SybeZa.CommonFunction.SerializerFactory<Poco>();
            string xml = factory.Save(new Poco { Name = "a", Count = 3 });
            Assert.Equal(3, factory.LoadFromString(xml).Count);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            factory.Save(new Poco { Name = "b", Count = 4 }, path);
            Assert.Equal("b", factory.Load(path).Name);
            // A non-integer Count makes XmlSerializer fail, and the test expects that
            // InvalidOperationException to reach the caller of Load rather than a default object.
            File.WriteAllText(path, "<Poco><Count>x</Count></Poco>");
            Assert.Throws<InvalidOperationException>(() => factory.Load(path));
            // Saving over the corrupt file afterwards shows that a failed load leaves the path
            // writable and the factory usable.
            factory.Save(new Poco { Name = "c" }, path);
            Assert.Equal("c", factory.Load(path).Name);
        }

        [Fact]
        public void A3_XmlDictionary()
        {
            // XmlDictionary goes through the standard XmlSerializer, so it must serialize by
            // itself; pairs are sorted by key before comparing because the dictionary does not
            // promise an enumeration order.
            var serializer = new XmlSerializer(typeof(XmlDictionary<int, string>));
            var writer = new StringWriter();
            serializer.Serialize(writer, new XmlDictionary<int, string> { { 1, "a" }, { 2, "b" } });
            var back = (XmlDictionary<int, string>)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal(new[] { "a", "b" }, back.OrderBy(p => p.Key).Select(p => p.Value));
        }

        [Fact]
        public void A4_XMLConfigTemplate()
        {
            // Deleting the file first forces Instance to be built from the defaults, and the next
            // assert shows that this first access also writes the file.
            if (File.Exists(TestSettings.ConfigPath)) File.Delete(TestSettings.ConfigPath);
            Assert.Equal(7, TestSettings.Instance.Value);
            Assert.True(File.Exists(TestSettings.ConfigPath));
            TestSettings.Instance.Value = 9;
            TestSettings.Instance.Save();
            // LoadFrom reports failures through the out string, which is empty on success.
            Assert.Equal(9, TestSettings.LoadFrom(TestSettings.ConfigPath, out string error).Value);
            Assert.Equal("", error);
            string other = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // SaveAndCreateFile returns true and SaveAs returns the path it wrote; the second save
            // overwrites the first, hence 6 rather than 5.
            Assert.True(TestSettings.SaveAndCreateFile(new TestSettings { Value = 5 }, other));
            Assert.Equal(other, TestSettings.SaveAs(new TestSettings { Value = 6 }, other));
            Assert.Equal(6, TestSettings.LoadFrom(other, out error).Value);
            // A missing file gives a new default object (Value 7) and a non-empty error instead of
            // an exception.
            Assert.Equal(7, TestSettings.LoadFrom(other + ".missing", out error).Value);
            Assert.NotEqual("", error);

            // The live variant is written through a separate SerializerFactory rather than its own
            // Save, so the changing values prove that each Instance read goes back to the file.
            if (File.Exists(TestSettingsLive.ConfigPath)) File.Delete(TestSettingsLive.ConfigPath);
            Assert.Equal(0, TestSettingsLive.Instance.Value);
            var live = new SybeZa.CommonFunction.SerializerFactory<TestSettingsLive>();
            live.Save(new TestSettingsLive { Value = 11 }, TestSettingsLive.ConfigPath);
            Assert.Equal(11, TestSettingsLive.Instance.Value);
            live.Save(new TestSettingsLive { Value = 12 }, TestSettingsLive.ConfigPath);
            Assert.Equal(12, TestSettingsLive.Instance.Value);
            // Read from several threads at once.
            System.Threading.Tasks.Parallel.For(0, 200, i => Assert.Equal(12, TestSettingsLive.Instance.Value));

            // A file that fails to load gives the defaults and is kept as it is.
            File.WriteAllText(TestSettings.ConfigPath, "<TestSettings><Value>8</Val");
            // Clearing the cached instance is what makes the next Instance read load the broken
            // file again instead of returning the saved 9.
            TestSettings.Instance = null;
            Assert.Equal(7, TestSettings.Instance.Value);
            Assert.Equal("<TestSettings><Value>8</Val", File.ReadAllText(TestSettings.ConfigPath));
        }

        [Fact]
        public void A5_AppConfig()
        {
            // Not deleted first: another test may have made the shared instance (and its file) already.
            Assert.NotNull(AppConfig.Instance);
            // Only checks that the file exists and contains a View3dName entry, so the test holds
            // whether the file was made now or earlier.
            Assert.True(File.Exists(AppConfig.ConfigPath));
            Assert.Contains("View3dName", File.ReadAllText(AppConfig.ConfigPath));
        }

        [Fact]
        public void A6_Logging()
        {
            // MemoryAppender keeps events in process, and configuring the repository of
            // log4netTool's assembly routes that class's loggers into it.
            var memory = new MemoryAppender();
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(log4netTool).Assembly), memory);
            log4netTool.Error("broken", new InvalidOperationException("x"));
            // Warring is the method's own spelling; the Warn level of the last event shows it logs
            // at warning level.
            log4netTool.Warring("careful");
            Assert.Equal(new[] { "broken", "careful" }, memory.GetEvents().Select(e => e.RenderedMessage));
            Assert.Equal(log4net.Core.Level.Warn, memory.GetEvents().Last().Level);

            // Logger writes to a per-day file in a logs folder beside its assembly, named with a
            // yyyyMMdd date, so the path is rebuilt the same way to read the last line back.
            string logFile = Path.Combine(Path.GetDirectoryName(typeof(Logger).Assembly.Location), "logs", "sd-debug-" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            Logger.Instance.Log("hello log");
            Assert.EndsWith("hello log", File.ReadAllLines(logFile).Last());

            // DebugLog writes to a relative path, so the file lands in the current working
            // directory, named with an underscore and the date.
            DebugLog.WriteDebugLog("debug line");
            Assert.Contains("debug line", File.ReadAllLines("_" + DateTime.Now.ToString("yyyyMMdd") + ".txt"));
        }

        [Fact]
        public void A7_UniformatCode()
        {
            // A code with one hyphen splits into the big class before it and the small class after
            // it; the small class is also stored as the parameter value.
            Uniformat_CodeData data = Uniformat_CodeUtils.GetUniformat_CodeData("B20-10");
            Assert.Equal(("B20", "10"), (data.strBigClass, data.strSmallClass));
            // Joining the parts of a clone gives the original text back, B20-10.
            Assert.Equal("B20-10", Uniformat_CodeUtils.GetUniformat_Code(data.Clone()));
            Assert.Equal("10", data.strParamVal);
            // Two hyphens are rejected with null, and the out-parameter overload returns false for
            // a code with no hyphen at all.
            Assert.Null(Uniformat_CodeUtils.GetUniformat_CodeData("A-B-C"));
            Assert.False(Uniformat_CodeUtils.GetUniformatCodeData("B20", out data));
            // ToString renders JSON, with the field names as keys.
            Assert.Contains("\"strBigClass\":\"B20\"", new Uniformat_CodeData("B20", null).ToString());
        }

        [Fact]
        public void A8_StringExtension()
        {
            // GroupyString splits the text into letter-plus-digits groups; LastNumOfString reads
            // the digits of the final group and returns -1 when there are none.
            Assert.Equal(new[] { "A12", "B3" }, "A12B3".GroupyString());
            Assert.Equal(3, "A12B3".LastNumOfString());
            Assert.Equal(12, "A12".LastNumOfString());
            Assert.Equal(-1, "AB".LastNumOfString());
            // Add increments the first run of digits and keeps the text around it: W09-3 becomes
            // W10-3 (not W09-4), and a carry widens the number, as 99 becomes 100.
            Assert.Equal("A124", "A123".Add(1));
            Assert.Equal("W10-3", "W09-3".Add(1));
            Assert.Equal("Axis10", "Axis9".Add(1));
            Assert.Equal("A100", "A99".Add(1));
            Assert.Equal(2.5, "2.5".ToDouble());
        }

        [Fact]
        public void A9_MathTool()
        {
            // Revit's internal length unit is the foot, so 304.8 mm becomes 1 and 92903.04 mm²
            // (304.8 squared) becomes 1 ft²; square and cubic metres map to about 10.7639 and
            // 35.3147, and the Revit-to-metric methods reverse them.
            Assert.Equal(1.0, 304.8.mmToRevit(), 9);
            Assert.Equal(1.0, 92903.04.mm2ToRevit(), 9);
            Assert.Equal(10.7639, 1.0.m2ToRevit(), 4);
            Assert.Equal(35.3147, 1.0.m3ToRevit(), 4);
            Assert.Equal(1.0, 10.7639104.RevitTom2(), 6);
            Assert.Equal(1.0, 35.3146667.RevitTom3(), 6);
            Assert.Equal(Math.PI, 180.0.ToRadian(), 9);
            // Round(2) on 1.2449 gives 1.24, because the digit after the second place is 4.
            Assert.Equal(1.24, 1.2449.Round(2));
            // Ranges that only touch at an end count as overlapping, while a gap such as 1 to 1.5
            // does not.
            Assert.True(MathTool.IsDoubleRangeOverLap(0, 1, 1, 2));
            Assert.False(MathTool.IsDoubleRangeOverLap(0, 1, 1.5, 2));
            // Two values closer together than Epsilon compare as equal.
            Assert.True(MathTool.isEqualWithPrecision(1, 1 + MathTool.Epsilon / 2));
            // The curve overloads scale geometry: a 304.8-long line becomes length 1, and an arc's
            // radius goes from 304.8 to 1 and back.
            Line line = MathTool.mmToRevit(Line.CreateBound(XYZ.Zero, new XYZ(304.8, 0, 0)));
            Assert.Equal(1.0, line.Length, 9);
            Arc circle = Arc.Create(XYZ.Zero, 304.8, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
            Assert.Equal(1.0, MathTool.mmToRevit(circle).Radius, 9);
            Assert.Equal(304.8, MathTool.RevitTomm(MathTool.mmToRevit(circle)).Radius, 9);
            // The Vector4 cross product follows the right-hand rule, so X cross Y gives Z.
            Assert.True(new XYZ(0, 0, 1).IsAlmostEqualTo(new Vector4(1, 0, 0).CrossProduct(new Vector4(0, 1, 0)).ToXYZ()));
        }

        [Fact]
        public void A10_UnitsConvert()
        {
            // The shared import-unit setting is process-wide; setting mm first fixes how the
            // parsers below read plain numbers such as 3000.
            ImportInstanceUnits.Instance.SetCurrentImportUnit(SybeZa.ImportUnit.ImportUnit.mm);
            Assert.True("2.5m".string2mm(out double mm));
            Assert.Equal(2500, mm);
            // setExtendDist returns feet: 1.5 m is 1500 mm divided by 304.8, and the 米 suffix is
            // read the same as m.
            Assert.True("1.5m".setExtendDist(out double ft));
            Assert.Equal(1500 / 304.8, ft, 9);
            Assert.True("1.5米".setExtendDist(out ft));
            Assert.Equal(1500 / 304.8, ft, 9);
            // setAngle reads degrees and returns radians (30 gives π/6); getAngle turns the value
            // back into degree text and needs a document set on Convert first.
            Assert.True("30".setAngle(out double angle));
            Assert.Equal(Math.PI / 6, angle, 9);
            Convert.SetDocument(new Document());
            Assert.Equal(30, double.Parse(angle.getAngle()));
            Assert.False(Convert.TryParse("x", out _));
            // setPDF produces XML holding the value in mm with three decimals, and UT reads that
            // number back out.
            string xml = "25mm".setPDF();
            Assert.Contains("x=\"25.000\"", xml);
            Assert.Equal(25, xml.UT());
            // Under the mm setting ByUnit, setCLF and U all convert mm to feet: 3048 mm gives 10,
            // and 3000 or 1000 are divided by 304.8.
            Assert.Equal(10, 3048.0.ByUnit(), 9);
            Assert.Equal(3000 / 304.8, "3000".setCLF(), 9);
            Assert.Equal(1000 / 304.8, 1000.0.U(), 9);
            Assert.Equal(DisplayUnit.METRIC, ImportInstanceUnits.Instance.GetCurrentImportDisplayUnitType());

            // Switching to ft_in makes the display type imperial; setCLF then reads inches and
            // feet-inches: 54" is 4.5 ft, and 5'6" is 5.5 ft with or without spaces and a hyphen.
            ImportInstanceUnits.Instance.SetCurrentImportUnit(SybeZa.ImportUnit.ImportUnit.ft_in);
            Assert.Equal(DisplayUnit.IMPERIAL, ImportInstanceUnits.Instance.GetCurrentImportDisplayUnitType());
            Assert.Equal(1 / 304.8, 12.UI(), 12);
            Assert.Equal(4.5, "54\"".setCLF(), 9);
            Assert.Equal(5.5, "5'6\"".setCLF(), 9);
            Assert.Equal(5.5, "5' - 6\"".setCLF(), 9);
            Assert.Equal(5.5, "5'-6\"".setCLF(), 9);
            Assert.Equal(new List<double> { 2, 3 }, new List<double> { 2, 3 }.AsUnit());
            // An own instance on Auto with metric display gives mm, whatever the shared one holds (ft_in).
            var own = new ImportInstanceUnits();
            own.SetCurrentImportDisplayUnitType(DisplayUnit.METRIC);
            own.SetCurrentImportUnit(SybeZa.ImportUnit.ImportUnit.Auto);
            Assert.Equal(SybeZa.ImportUnit.ImportUnit.mm, own.GetCurrentImportUnit());
            // On the shared instance, Auto resolves to ft_in, unlike the own instance above.
            ImportInstanceUnits.Instance.SetCurrentImportUnit(SybeZa.ImportUnit.ImportUnit.Auto);
            Assert.Equal(SybeZa.ImportUnit.ImportUnit.ft_in, ImportInstanceUnits.Instance.GetCurrentImportUnit());

            // These Document overloads format a number as text (1000 stays "1000"), parse text
            // back into feet, and report parse success through IsOk.
            var doc = new Document();
            Assert.Equal("1000", 1000.0.UT(doc));
            Assert.Equal(1000 / 304.8, "1000".UT(doc), 9);
            Assert.True("2m".TY(doc).IsOk);
            // The lookup table maps Foot_Inch_No_Fraction to Revit's fractional-inches unit id.
            Assert.Equal(UnitTypeId.FeetFractionalInches, DisplayUnitTypeWrap.Unit[HWDisplayUnitType.Foot_Inch_No_Fraction]);
        }

        /// <summary>
        /// A minimal ModelBase that exposes Notify, so the test can raise a SETTEXTBOX action.
        /// </summary>
        class Model : ModelBase
        {
            public void Change(ActionData data) => Notify(ActionType.SETTEXTBOX, data);
        }

        /// <summary>
        /// Passing the model to the base constructor registers the observer; Response records each
        /// action type together with the data's ID.
        /// </summary>
        class Watcher : Observer
        {
            public List<(ActionType, string)> Seen = new List<(ActionType, string)>();
            public Watcher(ModelBase model) : base(model) { }
            public override void Response(ActionType actionType, ActionData actionData) => Seen.Add((actionType, actionData.ID));
        }

        [Fact]
        public void A11_ModelBaseNotifiesObserver()
        {
            var model = new Model();
            var watcher = new Watcher(model);
            model.Change(new ActionData("box1"));
            // Exactly one notification arrives, and it carries the ID given to ActionData.
            Assert.Equal(new[] { (ActionType.SETTEXTBOX, "box1") }, watcher.Seen);

            var bound = new Bound();
            string changed = null;
            bound.PropertyChanged += (sender, e) => changed = e.PropertyName;
            bound.Name = "x";
            Assert.Equal("Name", changed);
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, naming the property through
        /// nameof.
        /// </summary>
        class Bound : NotifyPropertyChangedBase
        {
            string name;
            public string Name { get => name; set { name = value; OnPropertyChanged(nameof(Name)); } }
        }

        [Fact]
        public void A12_PlaceValueCalculator()
        {
            // Range 0 to 1000 with step 300; the Place helper sorts and rounds to six places, so
            // floating-point noise and output order do not affect the comparisons.
            var calc = new PlaceValueCalculator(0, 1000, 300);
            List<double> Place(PlaceValueCalculator c, PlaceStyleEnum style) => c.CalculatingByPlaceStyle(style).OrderBy(v => v).Select(v => Math.Round(v, 6)).ToList();
            // Centre alignment splits the 100 left after three full steps evenly, 50 at each end,
            // giving 50, 350, 650, 950; a step that divides the length (1200 by 300) lands on both
            // ends, and a range shorter than the step gives only its midpoint.
            Assert.Equal(new[] { 50.0, 350, 650, 950 }, Place(calc, PlaceStyleEnum.FixDistanceAlignCenterSide));
            Assert.Equal(new[] { 0.0, 300, 600, 900, 1200 }, Place(new PlaceValueCalculator(0, 1200, 300), PlaceStyleEnum.FixDistanceAlignCenterSide));
            Assert.Equal(new[] { 50.0 }, Place(new PlaceValueCalculator(0, 100, 300), PlaceStyleEnum.FixDistanceAlignCenterSide));
            // Values in feet are checked by count only: 600 mm with a 100 mm step gives 7
            // end-aligned points, and 800 mm with a 400 mm step gives 3 centred points.
            Assert.Equal(7, new PlaceValueCalculator(0, 600 / 304.8, 100 / 304.8).CalculatingByPlaceStyle(PlaceStyleEnum.FixDistanceAlignEndSide).Count);
            Assert.Equal(3, new PlaceValueCalculator(1234.5 / 304.8, 2034.5 / 304.8, 400 / 304.8).CalculatingByPlaceStyle(PlaceStyleEnum.FixDistanceAlignCenterSide).Count);
            // The AverageInLast and AverageInFirst variants keep fixed steps from one end and move
            // the point next to the other end, as the expected lists show.
            Assert.Equal(new[] { 0.0, 300, 600, 950 }, Place(calc, PlaceStyleEnum.FixDistanceAlignStaSide_AverageInLast));
            Assert.Equal(new[] { 50.0, 400, 700, 1000 }, Place(calc, PlaceStyleEnum.FixDistanceAlignEndSide_AverageInFirst));
            // Plain end and start alignment step from one end and drop the remainder: 1000, 700,
            // 400, 100 or 0, 300, 600, 900.
            Assert.Equal(new[] { 100.0, 400, 700, 1000 }, Place(calc, PlaceStyleEnum.FixDistanceAlignEndSide));
            Assert.Equal(new[] { 0.0, 300, 600, 900 }, Place(calc, PlaceStyleEnum.FixDistanceAlignStaSide));
            // MaxDistanceAverage uses the fewest equal gaps no wider than the step: 1000 needs 4
            // gaps of 250, 200 fits in one gap, and 500 to 2000 gives 3 gaps of 500.
            Assert.Equal(new[] { 0.0, 250, 500, 750, 1000 }, Place(calc, PlaceStyleEnum.MaxDistanceAverage));
            Assert.Equal(new[] { 0.0, 200 }, Place(new PlaceValueCalculator(0, 200, 300), PlaceStyleEnum.MaxDistanceAverage));
            Assert.Equal(new[] { 500.0, 1000, 1500, 2000 }, Place(new PlaceValueCalculator(500, 2000, 500), PlaceStyleEnum.MaxDistanceAverage));
            // FixDistanceAlignTwoSide returns an empty list for this range.
            Assert.Empty(calc.CalculatingByPlaceStyle(PlaceStyleEnum.FixDistanceAlignTwoSide));
        }
    }
}
