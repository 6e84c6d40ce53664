/*
 * Round-trips the shared Maintenance singleton's head offset parameters through a file, and checks
 * what a load does when the file is missing. The first test sets every public property of
 * HeadOffsetParameters by reflection, saves, resets with initialize, loads, and then compares
 * name=value strings. Dispose calls initialize so the next test starts from defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace FENTADOR.Tests
{
    // The maintenance file, saved and loaded at a path the user picks (MainWindow.JobsAndMaintenance)
    // and reloaded at start-up from Setting last_maintenance (MainWindow.Startup).
    public class MaintenanceTests : IDisposable
    {
        readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// getInstance gives the one instance shared by all tests, so values set here stay set
        /// unless initialize runs.
        /// </summary>
        readonly Maintenance m_maintenance = Maintenance.getInstance;

        public MaintenanceTests() => Directory.CreateDirectory(m_dir);

        public void Dispose()
        {
            m_maintenance.initialize();
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Because these are all public properties, a new property joins the round trip without any
        /// change to the test.
        /// </summary>
        static PropertyInfo[] Values => typeof(HeadOffsetParameters).GetProperties();

        // Every value a different one, none equal to its default, fractions where the type has them.
        static object Sample(PropertyInfo p, int i)
        {
            if (p.PropertyType == typeof(float)) return i + 0.5f;
            if (p.PropertyType == typeof(double)) return i + 0.25;
            if (p.PropertyType == typeof(bool)) return false;
            // Every other property gets an int: index 0 becomes 2, and index 5 becomes 7.
            return i + 2;
        }

        [Fact]
        public void SavedFile_LoadsEveryValueBack()
        {
            PropertyInfo[] values = Values;
            for (int i = 0; i < values.Length; i++)
                values[i].SetValue(m_maintenance.headOffsetParameters, Sample(values[i], i));
            string path = Path.Combine(m_dir, "maintenance.xml");

            m_maintenance.saveMaintenance(path);
            // The reset comes between save and load, so any value found afterwards can only have
            // come from the file.
            m_maintenance.initialize();
            m_maintenance.loadMaintenance(path);

            // Sample is called again with the same index, so each expected value matches the one
            // that was set; the property name is in each string, so a failure names the field.
            Assert.Equal(values.Select((p, i) => p.Name + "=" + Sample(p, i)),
                values.Select(p => p.Name + "=" + p.GetValue(m_maintenance.headOffsetParameters)));
        }

        [Fact]
        public void MissingFile_FallsBackToDefaults()
        {
            // These values are set before the load, so the test shows that a missing file
            // overwrites them.
            m_maintenance.headOffsetParameters.XHomeOffset = 7;
            m_maintenance.headOffsetParameters.SpitCount = 7;
            m_maintenance.headOffsetParameters.XoffsetH4_1200_uni_clk = 7;

            m_maintenance.loadMaintenance(Path.Combine(m_dir, "none.xml"));

            HeadOffsetParameters p = m_maintenance.headOffsetParameters;
            Assert.Equal(new[] { 1000, 1, 1 }, new[] { p.HDum, p.SpitZoneA, p.SpitZoneB });
            Assert.True(p.AutoSpit);
            Assert.All(Values.Where(v => !new[] { "HDum", "SpitZoneA", "SpitZoneB", "AutoSpit" }.Contains(v.Name)),
                v => Assert.Equal(0.0, Convert.ToDouble(v.GetValue(p))));
        }
    }
}
