using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DirectPrintReceiver.Tests
{
    // The receiver is one server on port 9100: every test shares it.
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }

    public class ServerFixture : IDisposable
    {
        readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string m_savedSetting = File.Exists("Setting.xml") ? File.ReadAllText("Setting.xml") : null;

        // Setting adds the '\' that ends the folder; under Mono it is a plain character of the names inside.
        public string Direct => m_dir + "/\\";

        public ServerFixture()
        {
            Directory.CreateDirectory(m_dir);
            File.WriteAllText("Setting.xml", "<Setting><direct_print_path>" + m_dir + "/</direct_print_path></Setting>");
            SocketServer.getInstance.setMainCallback((strMessage, nType) => { }, null);
            SocketServer.getInstance.StartServer();
        }

        public void Dispose()
        {
            SocketServer.getInstance.StopServer();
            if (m_savedSetting == null) File.Delete("Setting.xml"); else File.WriteAllText("Setting.xml", m_savedSetting);
            Directory.Delete(m_dir, true);
        }
    }

    [Collection("server")]
    public class ReceiveTests
    {
        readonly ServerFixture m_server;

        public ReceiveTests(ServerFixture server)
        {
            m_server = server;
        }

        static byte[] Command(char command, string text)
        {
            return Encoding.ASCII.GetBytes("\u001b" + command + text + "*");
        }

        // A job of three files named after the image; each file holds tag + its sent name.
        static byte[] Job(string name, string tag)
        {
            var job = new List<byte>(Command('I', name).Concat(Command('N', "3")));
            foreach (string file in new[] { name + ".xml", name + "_K.bmp", name + "_Preview.png" })
            {
                byte[] data = Encoding.ASCII.GetBytes(tag + file);
                job.AddRange(Command('F', file).Concat(Command('L', data.Length.ToString())).Concat(data));
            }
            job.AddRange(Command('E', ""));
            return job.ToArray();
        }

        // Sends each write apart, then waits (bounded) for the receiver to close the link after 'E'.
        static void Send(params byte[][] writes)
        {
            using (var client = new TcpClient("127.0.0.1", 9100))
            {
                NetworkStream stream = client.GetStream();
                foreach (byte[] write in writes)
                {
                    stream.Write(write, 0, write.Length);
                    Thread.Sleep(200);
                }
                stream.ReadTimeout = 10000;
                Assert.Equal(0, stream.Read(new byte[1], 0, 1));
            }
        }

        string Read(string name)
        {
            return File.ReadAllText(m_server.Direct + name);
        }

        [Fact]
        public void JobLandsInItsFolderWithThePreviewMovedUp()
        {
            Send(Job("job", "a "));

            Assert.True(Directory.Exists(m_server.Direct + @"job\"));
            Assert.Equal("a job.xml", Read(@"job\job.xml"));
            Assert.Equal("a job_K.bmp", Read(@"job\job_K.bmp"));
            Assert.Equal("a job_Preview.png", Read("job_Preview.png"));
            Assert.False(File.Exists(m_server.Direct + @"job\job_Preview.png"));
        }

        [Fact]
        public void CommandCutAcrossTwoReadsIsCompleted()
        {
            byte[] job = Job("cut", "c ");
            int cut = Array.IndexOf(job, (byte)'L') + 1; // ESC 'L' ends the first write

            Send(job.Take(cut).ToArray(), job.Skip(cut).ToArray());

            Assert.Equal("c cut.xml", Read(@"cut\cut.xml"));
            Assert.Equal("c cut_Preview.png", Read("cut_Preview.png"));
        }

        [Fact]
        public void RepeatedJobIsNumberedAfterTheImageName()
        {
            Send(Job("twice", "1 "));
            // The folder the receiver checks; under Mono the one it made ends in a plain '\'.
            Directory.CreateDirectory(m_server.Direct + "twice");
            Send(Job("twice", "2 "));

            Assert.Equal("1 twice.xml", Read(@"twice\twice.xml"));
            Assert.Equal("1 twice_Preview.png", Read("twice_Preview.png"));
            Assert.Equal("2 twice.xml", Read(@"twice(1)\twice(1).xml"));
            Assert.Equal("2 twice_K.bmp", Read(@"twice(1)\twice(1)_K.bmp"));
            Assert.Equal("2 twice_Preview.png", Read("twice(1)_Preview.png"));
        }
    }
}
