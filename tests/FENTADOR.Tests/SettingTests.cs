/*
 * Each test switches the working directory to a fresh temp folder, because both Setting classes
 * use Setting.xml relative to it. The tests check that FENTADOR's Setting saves and reloads its
 * persisted fields, that a missing file is created with defaults, and which values apply to fields
 * the file does not hold. They also check that the receiver's Setting reads a file FENTADOR wrote.
 * Persisted joins the fields into one string, so one assertion compares them all in a fixed order.
 */
using System;
using System.IO;
using Xunit;
using FentadorSetting = FENTADOR.Setting;
using ReceiverSetting = DirectPrintReceiver.Setting;

// Both programs' Setting read and write Setting.xml in the working directory, and the tests change it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FENTADOR.Tests
{
    // Setting.xml in the working directory: FENTADOR loads it at start and saves it after each change;
    // the receiver it starts reads the same file for direct_print_path.
    public class SettingTests : IDisposable
    {
        /// <summary>
        /// This is read at construction, before the constructor changes it, so Dispose can restore
        /// it for later test classes.
        /// </summary>
        readonly string m_savedDirectory = Environment.CurrentDirectory;
        readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly FentadorSetting m_setting = FentadorSetting.getInstance;

        public SettingTests()
        {
            Directory.CreateDirectory(m_dir);
            // This must come before any load or save, so that each test starts in a folder with no
            // Setting.xml.
            Environment.CurrentDirectory = m_dir;
        }

        public void Dispose()
        {
            // The directory is restored before the delete, so the process's working directory is
            // no longer inside the folder being removed.
            Environment.CurrentDirectory = m_savedDirectory;
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Every value here differs from the defaults expected at the missing-file test, so a field
        /// that a load fails to set would show.
        /// </summary>
        void Fill(string directPrintPath)
        {
            m_setting.Measure = 1;
            m_setting.Language = 2;
            m_setting.LastMaintenance = "m.xml";
            m_setting.LastOpenFolder = "jobs";
            m_setting.LastOpenWaveformK = "k.hwf";
            m_setting.LastOpenWaveformC = "c.hwf";
            m_setting.LastOpenWaveformM = "m.hwf";
            m_setting.LastOpenWaveformY = "y.hwf";
            m_setting.LastOpenWaveformW = "w.hwf";
            m_setting.DirectPrintPath = directPrintPath;
            m_setting.AutoInit = false;
            m_setting.AutoCleaning = false;
            m_setting.AutoCleaningInterval = 45;
            m_setting.PreSpitTime = 1.5f;
            m_setting.SpitTime = 4.5f;
            m_setting.Hidden = true;
        }

        static string Persisted(FentadorSetting s) => string.Join("|", s.Measure, s.Language, s.LastMaintenance, s.LastOpenFolder,
            s.LastOpenWaveformK, s.LastOpenWaveformC, s.LastOpenWaveformM, s.LastOpenWaveformY, s.LastOpenWaveformW,
            s.DirectPrintPath, s.AutoInit, s.AutoCleaning, s.AutoCleaningInterval, s.PreSpitTime, s.SpitTime, s.Hidden);

        [Fact]
        public void Fentador_SavedSettingsLoadBack()
        {
            // The path has a trailing backslash, which the receiver test treats as one of its two
            // input forms.
            Fill("d:\\jobs\\");
            string saved = Persisted(m_setting);
            m_setting.saveSetting();
            // The file is copied aside before initialize and copied back over Setting.xml
            // afterwards, so the load reads exactly what saveSetting wrote.
            File.Copy("Setting.xml", "saved.xml");
            m_setting.initialize();
            File.Copy("saved.xml", "Setting.xml", true);

            m_setting.loadSetting();

            Assert.Equal(saved, Persisted(m_setting));
        }

        [Fact]
        public void Fentador_MissingFile_WritesDefaults()
        {
            Fill("d:\\jobs\\");

            // No Setting.xml exists in the fresh folder, so this load must replace the filled
            // values with defaults and create the file.
            m_setting.loadSetting();

            Assert.True(File.Exists("Setting.xml"));
            // The eight empty string fields show as adjacent separators, between 0|0 and the
            // default direct print path.
            Assert.Equal("0|0||||||||c:\\direct\\|True|True|60|2|3|False", Persisted(m_setting));
        }

        // A start with a saved file: the fields the file does not hold take their defaults.
        [Fact]
        public void Fentador_SavedFile_UnsavedFieldsTakeDefaults()
        {
            // The shared singleton is reset first, and then a second instance is made through the
            // public constructor.
            m_setting.initialize();
            FentadorSetting started = new FentadorSetting();

            started.loadSetting();

            Assert.Equal("True|True|20|10000|12", string.Join("|", started.dataEnable, started.motionEnable,
                started.SpitCount, started.SpitFrequency, started.SpitInterval));
        }

        // The receiver keeps direct_print_path ending in '\' whether or not the file has one.
        [Theory]
        [InlineData("d:\\jobs\\")]
        [InlineData("d:\\jobs")]
        public void Receiver_ReadsFileFentadorSaved(string directPrintPath)
        {
            // Both path forms are saved, one with the trailing backslash and one without.
            Fill(directPrintPath);
            m_setting.saveSetting();
            ReceiverSetting receiver = ReceiverSetting.getInstance;

            receiver.loadSetting();

            // "d:\\jobs" gains a trailing backslash, so both inline cases expect the same path.
            Assert.Equal("d:\\jobs\\", receiver.DirectPrintPath);
            Assert.Equal("1|2|m.xml|jobs|k.hwf|c.hwf|m.hwf|y.hwf|w.hwf|False", string.Join("|", receiver.Measure, receiver.Language,
                receiver.LastMaintenance, receiver.LastOpenFolder, receiver.LastOpenWaveformK, receiver.LastOpenWaveformC,
                receiver.LastOpenWaveformM, receiver.LastOpenWaveformY, receiver.LastOpenWaveformW, receiver.AutoInit));
        }

        [Fact]
        public void Receiver_MissingFile_WritesDefaults()
        {
            ReceiverSetting receiver = ReceiverSetting.getInstance;
            receiver.DirectPrintPath = "d:\\jobs\\";

            receiver.loadSetting();

            Assert.True(File.Exists("Setting.xml"));
            // The receiver's defaults differ from FENTADOR's: spit count 1000, frequency 4000 and
            // interval 3, against 20, 10000 and 12.
            Assert.Equal("c:\\direct\\", receiver.DirectPrintPath);
            Assert.Equal(new[] { 1000, 4000, 3, 250 }, new[] { receiver.SpitCount, receiver.SpitFrequency, receiver.SpitInterval, receiver.HalogenLimit });
        }
    }
}
