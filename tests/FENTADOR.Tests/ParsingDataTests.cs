using Xunit;

namespace FENTADOR.Tests
{
    // A line a board sends over TCP, as SocketServer routes it and PrintJobProcessor/MainWindow read it.
    public class ParsingDataTests
    {
        [Fact]
        public void BoardLine_IsSplitIntoHeaderAndFields()
        {
            ParsingData parsing = new ParsingData();

            Assert.True(parsing.parsingCommand(">Wasabi,0,WASABI,0,Server,0,get#pass_num=3,mem=2,status=0\n"));

            Assert.Equal(new[] { "Wasabi", "0", "WASABI", "0", "Server", "0", "get" }, new[] {
                parsing.getDeviceName(), parsing.getDeviceNum(), parsing.getSenderName(), parsing.getSenderNum(),
                parsing.getReceiverName(), parsing.getReceiverNum(), parsing.getDeviceCMD() });
            string[] fields = parsing.getDataArray();
            Assert.Equal(new[] { "pass_num=3", "mem=2", "status=0\n" }, fields);
            // The callers split each field with the strtok pair.
            Assert.Equal("pass_num", parsing.strtok(fields[0], '='));
            Assert.Equal("3", parsing.strtok(null, '='));
        }

        // The documented form starts with '#' as its prefix character.
        [Fact]
        public void LineWithLeadingSeparator_ReadsHeaderAndFields()
        {
            ParsingData parsing = new ParsingData();

            Assert.True(parsing.parsingCommand("#Wasabi,0,Server,0,LOCAL,0,set#x=10,y=2.5"));

            Assert.Equal(new[] { "Wasabi", "0", "Server", "0", "LOCAL", "0", "set" }, new[] {
                parsing.getDeviceName(), parsing.getDeviceNum(), parsing.getSenderName(), parsing.getSenderNum(),
                parsing.getReceiverName(), parsing.getReceiverNum(), parsing.getDeviceCMD() });
            Assert.Equal(new[] { "x=10", "y=2.5" }, parsing.getDataArray());
        }

        [Theory]
        [InlineData("ping\n")]                                       // no '#'
        [InlineData(">Pantera,0,WASABI,0,Server,0,get#mem=2\n")]     // not the Wasabi protocol
        [InlineData(">Wasabi,0,WASABI,0,Server,0,get,x#mem=2\n")]    // more than seven header fields
        public void MalformedLine_IsRefused(string line)
        {
            Assert.False(new ParsingData().parsingCommand(line));
        }
    }
}
