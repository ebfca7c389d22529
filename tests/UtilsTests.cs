using System;
using System.Threading;
using welmetix.Utils;
using Xunit;

namespace welmetix.Tests
{
    [Collection("server")]
    public class UtilsTests
    {
        [Fact]
        public void A_template_content_is_kept_while_nothing_listens_for_it()
        {
            LDEventAggregator.TemplateContent = "模板";
            Assert.Equal("模板", LDEventAggregator.TemplateContent);
        }

        [Fact]
        public void A_payment_is_not_reported_and_nothing_throws_when_no_market_is_set()
        {
            // App.Market() leaves the Market setting empty when there is no data.json.
            ServerFixture.SetSetting("Market", "");
            var context = new RecordingContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                Advertisement.AdVipPay("2020-01-01", "2020-01-01", "30");
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(null);
            }
            Assert.Null(context.Thrown);
        }

        /// <summary>Where an async void method throws: as the UI thread would, but it keeps the exception.</summary>
        private sealed class RecordingContext : SynchronizationContext
        {
            public Exception Thrown;

            public override void Post(SendOrPostCallback callback, object state)
            {
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    Thrown = e;
                }
            }
        }
    }
}
