using com.sap.nw.nwbc.model.runtime;
using Xunit;

namespace Model.Tests
{
    public class SystemInfoTests
    {
        internal const string Document = @"<?xml version=""1.0""?>
<SYSTEM_INFO>
  <CONFIGURATION>
    <SYSTEM_ID>Q01</SYSTEM_ID>
    <FULL_QUALIFIED_HOST>https://q01.example.test:44300</FULL_QUALIFIED_HOST>
    <USE_THEMES>X</USE_THEMES>
    <SYSTEM_MAX_ALT_MODES>6</SYSTEM_MAX_ALT_MODES>
  </CONFIGURATION>
  <USER_INFO>
    <USER>JDOE</USER>
    <CLIENT>100</CLIENT>
    <LANGUAGE>EN</LANGUAGE>
    <RTL>X</RTL>
  </USER_INFO>
  <WHITE_LIST>
    <item><PROTOCOL>https</PROTOCOL><HOST>*.example.test</HOST><PORT>443</PORT><URL>/sap/*</URL></item>
  </WHITE_LIST>
</SYSTEM_INFO>";

        [Fact]
        public void ParseFillsTheValuesThatGetValueReturns()
        {
            var info = SystemInfo.Parse(Document);

            Assert.Equal("Q01", info.GetValue(SystemInfoParamT.SIP_SYSTEM_ID));
            Assert.Equal("q01.example.test", info.GetValue(SystemInfoParamT.SIP_FUll_HOST_ONLY));
            Assert.Equal("44300", info.GetValue(SystemInfoParamT.SIP_SERVER_PORT));
            Assert.Equal("JDOE", info.GetValue(SystemInfoParamT.SIP_USER));
            Assert.Equal("100", info.GetValue(SystemInfoParamT.SIP_CLIENT));
            Assert.Equal(true, info.GetValue(SystemInfoParamT.SIP_IS_RTL));
            Assert.Equal(6, info.GetValue(SystemInfoParamT.MAX_ALT_MODES));
            Assert.Single(info.WhiteListEntries);
        }

        [Fact]
        public void MalformedDocumentGivesNull()
        {
            Assert.Null(SystemInfo.Parse("<SYSTEM_INFO><CONFIGURATION></SYSTEM_INFO>"));
        }
    }
}
