/*
 * Opens the terms-of-service panel directly through CanvasControl on a started host and checks the
 * texts of its two pages and its close button.
 */
using Player;
using UGui;
using Xunit;

namespace Game.Tests
{
    public class UiFrameworkTests
    {
        [Fact]
        public void TermsOfServicePanelOpensShowsItsTextsAndCloses()
        {
            Host host = StartTests.Start();
            // as SystemPanel opens it; no message data is loaded, so each text is its key
            var panel = CanvasControl.Instance.ShowPanel<TermsOfServicePanel>("UGuiPrefabs/TermsOfServicePanel");
            Assert.True(CanvasControl.Instance.IsPanelShow<TermsOfServicePanel>());

            // Page 0 sets both the title and the content; page 1 swaps both to the
            // customer-service keys, the title read here from the screen dump.
            panel.OnRefresh(0);
            Assert.Equal("TermsOfServicePanel_Title", panel.TitleText.text);
            Assert.Equal("TermsOfServicePanel_Content", panel.ContentText.text);

            panel.OnRefresh(1);
            Assert.Contains("TitleText \"TermsOfServicePanel_CSTitle\"", host.Execute("screen"));
            Assert.Equal("TermsOfServicePanel_CustomerService", panel.ContentText.text);

            // The send command prints nothing here, and afterwards the panel is neither shown nor
            // in the dump.
            Assert.Null(host.Execute("send TermsOfServicePanel(Clone) OnButtonClosedClicked"));
            Assert.False(CanvasControl.Instance.IsPanelShow<TermsOfServicePanel>());
            Assert.DoesNotContain("TermsOfServicePanel", host.Execute("screen"));
        }
    }
}
