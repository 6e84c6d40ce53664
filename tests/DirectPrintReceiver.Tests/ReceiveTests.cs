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
        /// <summary>
        /// A random name keeps each run's output apart from earlier runs.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string m_savedSetting = File.Exists("Setting.xml") ? File.ReadAllText("Setting.xml") : null;

        // Setting adds the '\' that ends the folder; under Mono it is a plain character of the names inside.
        public string Direct => m_dir + "/\\";

        public ServerFixture()
        {
            Directory.CreateDirectory(m_dir);
            File.WriteAllText("Setting.xml", "<Setting><direct_print_path>" + m_dir + "/</direct_print_path></Setting>");
            // The main callback discards every message, and no window is passed.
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
            // Command('N', "3") gives the bytes ESC, 'N', '3', '*'.
            return Encoding.ASCII.GetBytes("\u001b" + command + text + "*");
        }

        // A job of three files (two without the preview) named after the image; each file holds tag + its sent name.
        static byte[] Job(string name, string tag, bool preview = true)
        {
            string[] files = preview ? new[] { name + ".xml", name + "_K.bmp", name + "_Preview.png" } : new[] { name + ".xml", name + "_K.bmp" };
            // For Job("job", "a ") the first file is sent as ESC F job.xml *, then ESC L 9 *, then
            // the 9 bytes "a job.xml".
            var job = new List<byte>(Command('I', name).Concat(Command('N', files.Length.ToString())));
            foreach (string file in files)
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
                    // The pause lets each write reach the server as its own read.
                    Thread.Sleep(200);
                }
                stream.ReadTimeout = 10000;
                // A read of 0 means the receiver closed the link. If nothing comes within 10
                // seconds the read throws and the test fails.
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
            // The preview sits in the top folder, not in the job's folder.
            Assert.Equal("a job_Preview.png", Read("job_Preview.png"));
            Assert.False(File.Exists(m_server.Direct + @"job\job_Preview.png"));
        }

        [Fact]
        public void CommandCutAcrossTwoReadsIsCompleted()
        {
            byte[] job = Job("cut", "c ");
            // The first 'L' byte is the command letter, since no name here holds a capital L. The
            // second write starts with the length digits and the '*'.
            int cut = Array.IndexOf(job, (byte)'L') + 1; // ESC 'L' ends the first write

            Send(job.Take(cut).ToArray(), job.Skip(cut).ToArray());

            Assert.Equal("c cut.xml", Read(@"cut\cut.xml"));
            Assert.Equal("c cut_Preview.png", Read("cut_Preview.png"));
        }

        [Fact]
        public void ReadEndingInBytesOutsideACommandIsPassed()
        {
            byte[] job = Job("trail", "t ");
            int cut = Array.IndexOf(job, (byte)'N') - 1; // after the 'I' command

            Send(job.Take(cut).Concat(Encoding.ASCII.GetBytes("\r\n")).ToArray(), job.Skip(cut).ToArray());

            Assert.Equal("t trail.xml", Read(@"trail\trail.xml"));
            Assert.Equal("t trail_Preview.png", Read("trail_Preview.png"));
        }

        [Fact]
        public void ReadOfOneByteIsKept()
        {
            byte[] job = Job("one", "o ");
            // The first match is the file data, because the F command holds "one.xml" without the
            // tag. The middle write is that data's last byte alone.
            int last = Encoding.ASCII.GetString(job).IndexOf("o one.xml") + "o one.xml".Length - 1; // the file's last byte

            Send(job.Take(last).ToArray(), job.Skip(last).Take(1).ToArray(), job.Skip(last + 1).ToArray());

            Assert.Equal("o one.xml", Read(@"one\one.xml"));
            Assert.Equal("o one_Preview.png", Read("one_Preview.png"));
        }

        [Fact]
        public void ClosedConnectionIsClosedAndTheNextJobLands()
        {
            byte[] job = Job("closed", "x ");
            using (var client = new TcpClient("127.0.0.1", 9100))
            {
                NetworkStream stream = client.GetStream();
                stream.Write(job, 0, job.Length / 2); // cut off before the second file's bytes
                Thread.Sleep(200);
                client.Client.Shutdown(SocketShutdown.Send);
                // Poll waits up to 10 seconds (the argument is in microseconds) for the receiver's
                // side to become readable, meaning it closed.
                Assert.True(client.Client.Poll(10000000, SelectMode.SelectRead));
                Assert.Equal(0, stream.Read(new byte[1], 0, 1));
            }

            Send(Job("next", "n "));

            Assert.Equal("n next.xml", Read(@"next\next.xml"));
            Assert.Equal("n next_K.bmp", Read(@"next\next_K.bmp"));
            Assert.Equal("n next_Preview.png", Read("next_Preview.png"));
        }

        [Fact]
        public void JobWithoutPreviewLandsAfterOneWithIt()
        {
            Send(Job("withpreview", "w "));
            Send(Job("short", "p ", false)); // short_K.bmp has the length of "_Preview.png"

            Assert.Equal("p short.xml", Read(@"short\short.xml"));
            Assert.Equal("p short_K.bmp", Read(@"short\short_K.bmp"));
            // The earlier job's preview must survive the later job.
            Assert.Equal("w withpreview_Preview.png", Read("withpreview_Preview.png"));
        }

        [Fact]
        public void SendDataReachesTheConnectedClient()
        {
            using (var client = new TcpClient("127.0.0.1", 9100))
            {
                // The pause gives the server time to accept, so the client is in its list when
                // sendData runs.
                Thread.Sleep(200);
                SocketServer.getInstance.sendData(Encoding.ASCII.GetBytes("ok"));

                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 10000;
                byte[] reply = new byte[2];
                Assert.Equal(2, stream.Read(reply, 0, 2));
                Assert.Equal("ok", Encoding.ASCII.GetString(reply));
            }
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
            // A second job with the same image name goes to "twice(1)", and each file name takes
            // "(1)" right after the image name.
            Assert.Equal("2 twice.xml", Read(@"twice(1)\twice(1).xml"));
            Assert.Equal("2 twice_K.bmp", Read(@"twice(1)\twice(1)_K.bmp"));
            Assert.Equal("2 twice_Preview.png", Read("twice(1)_Preview.png"));
        }
    }
}
