/*
 * Tests the results side. processResults and the results panel turn the window's scored monitors
 * and unavailable DCs into rows, compliant and incompliant lists and a summary.
 * calculateAggregatedResults combines counter averages across DCs. The HTML content classes encode
 * titles and fill their templates. windowWithResults adds monitors straight to a handled window's
 * private list, and scoredMonitor scores a monitorWith monitor at 0.8 so that its results
 * dictionary is filled. Every check for ___ asserts that no template token is left unreplaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using WeakPasswords.Html;
using Xunit;

namespace WeakPasswords.Tests
{
    [Collection("Ui")]
    public class ResultsTests
    {
        private static MainWindow windowWithResults(params PerformanceMonitor[] monitors)
        {
            MainWindow window = UiThread.Run(() =>
            {
                MainWindow mainWindow = new MainWindow(MainWindow.Build.FalconIdentityProtectionDeploymentPlanner);
                IntPtr handle = mainWindow.Handle;
                return mainWindow;
            });
            // The monitors are added without any scan, so the results code treats them as DCs
            // already sampled.
            Private.Get<List<PerformanceMonitor>>(window, "PerformanceMonitorsResults").AddRange(monitors);
            return window;
        }

        private static PerformanceMonitor scoredMonitor(string domainController, int cores)
        {
            PerformanceMonitor monitor = MonitoringTests.monitorWith(cores: cores, memoryInMB: 16384, freeHDDInGB: 100, cpu: 10, workingSetInMB: 1000, ldapSearches: 100);
            // The name is set before scoring so that the filled results carry it.
            monitor.DomainController = domainController;
            monitor.checkCompatability(0.8f);
            monitor.fillResultsDictionary();
            return monitor;
        }

        [Fact]
        public void TheResultsHoldARowPerDCAndASummaryWithEveryTokenReplaced()
        {
            TreeViewUtils.CurrentDomain = "corp.test";
            // dc2 has a single core, which always fails, so one DC is compliant and one is not.
            MainWindow window = windowWithResults(scoredMonitor("dc1.corp.test", 4), scoredMonitor("dc2.corp.test", 1));
            // dc3 appears only among the unavailable DCs, so it gets a row but is not counted as
            // scanned.
            Private.Get<Dictionary<string, string>>(window, "unAvailableDcs")["dc3.corp.test"] = "DC is unreachable";
            Private.Set(window, "scanTime", "5 minutes");

            Private.Call(window, "processResults");
            // The panel is prepared on the UI thread after processResults, and the summary is read
            // only after both.
            UiThread.Run(() => Private.Call(window, "prepareSizingToolResultsPanel"));
            string summary = (string)Private.Call(window, "getSummaryText");

            Assert.DoesNotContain("___", summary);
            Assert.Contains("Scanned Domain: corp.test\r\n", summary);
            Assert.Contains("Scan time: 5 minutes\r\n", summary);
            // Two are scanned: the unavailable dc3 is left out of the count.
            Assert.Contains("# of scanned Domain Controllers: 2\r\n", summary);
            // Each scored monitor reports 100 LDAP searches/sec, and both have five samples, so
            // (100 + 100) / 5 = 40.
            Assert.Contains("# LDAP Search/sec: 40\r\n", summary);
            // The two spaces after the count are part of the text as built.
            Assert.EndsWith("1  of the scanned DCs are compliant with Falcon Identity Protection DC sensors", summary);
            Assert.Equal(new[] { "dc1.corp.test" }, Private.Get<List<string>>(window, "compliantDCs"));
            Assert.Equal(new[] { "dc2.corp.test" }, Private.Get<List<string>>(window, "incompliantDCs"));

            List<Dictionary<string, string>> rows = Private.Get<List<Dictionary<string, string>>>(window, "resultsDictionaryList");
            // Rows use the upper-cased first label of each host name: scored DCs first, then the
            // unavailable ones.
            Assert.Equal(new[] { "DC1", "DC2", "DC3" }, rows.Select(row => row["dcName"]));
            Assert.Equal(new[] { "True", "False", "NA" }, rows.Select(row => row["dcAgentCompatible"]));
            Assert.Equal("DC is unreachable", rows[2]["error"]);
            UiThread.Run(() => window.Dispose());
        }

        [Fact]
        public void WhenEveryDCIsUnavailableTheResultsHoldOnlyTheirRows()
        {
            TreeViewUtils.CurrentDomain = "corp.test";
            // No monitor is added, so only the unavailable DC reaches the results.
            MainWindow window = windowWithResults();
            Private.Get<Dictionary<string, string>>(window, "unAvailableDcs")["dc1.corp.test"] = "Not enough samples taken";

            Private.Call(window, "processResults");
            UiThread.Run(() => Private.Call(window, "prepareSizingToolResultsPanel"));
            string summary = (string)Private.Call(window, "getSummaryText");

            // With no scored monitors, both the DC count and the LDAP figure fall to zero.
            Assert.Contains("# of scanned Domain Controllers: 0\r\n", summary);
            Assert.Contains("# LDAP Search/sec: 0\r\n", summary);
            Assert.Equal(new[] { "DC1" }, Private.Get<List<Dictionary<string, string>>>(window, "resultsDictionaryList").Select(row => row["dcName"]));
            UiThread.Run(() => window.Dispose());
        }

        [Fact]
        public async Task ExtractingAZipReplacesALongerFileWhole()
        {
            // GetTempFileName creates both files, so the output already exists before extraction.
            string zipPath = Path.GetTempFileName(), outputPath = Path.GetTempFileName();
            using (ZipArchive archive = new ZipArchive(File.Create(zipPath), ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry("entry.txt").Open()))
            {
                writer.Write("new");
            }
            // The old content is longer than the new one: writing over it in place without
            // truncating would leave "newer and longer".
            File.WriteAllText(outputPath, "older and longer");

            await Utils.extractZip(zipPath, outputPath);

            Assert.Equal("new", File.ReadAllText(outputPath));
            File.Delete(zipPath);
            File.Delete(outputPath);
        }

        [Fact]
        public void AnUnavailableRowHasTheColumnsOfAScoredRowInTheSameOrder()
        {
            MainWindow window = windowWithResults();
            Private.Get<Dictionary<string, string>>(window, "unAvailableDcs")["dc3.corp.test"] = "Not enough samples taken";

            Dictionary<string, string> row = (Dictionary<string, string>)Private.Call(window, "createUnavailableDcsResultsDictionary", "dc3.corp.test");

            // The keys match a scored row's keys in the same order, so unavailable rows line up
            // with the table's columns.
            Assert.Equal(scoredMonitor("dc1.corp.test", 4).MonitorResults.Keys, row.Keys);
            Assert.Equal("DC3", row["dcName"]);
            Assert.All(row.Where(column => column.Key != "dcName" && column.Key != "error"), column => Assert.Equal("NA", column.Value));
            Assert.Equal("Not enough samples taken", row["error"]);
            UiThread.Run(() => window.Dispose());
        }

        [Fact]
        public void AggregationSumsTheCommonMovingAveragesOverTheAverageNumberOfSamples()
        {
            PerformanceMonitor first = scoredMonitor("dc1.corp.test", 4);
            PerformanceMonitor second = scoredMonitor("dc2.corp.test", 4);
            first.PerformanceCounters.Add(new GivenCounter("x", 1, 2, 3, 4, 5, 6, 7));   // moving averages 3, 4, 5
            second.PerformanceCounters.Add(new GivenCounter("x", 10, 10, 10, 10, 10));   // moving average 10
            first.sampleCounter = 7;
            // The sample counts differ so that the truncated average, (7 + 6) / 2 = 6, matters.
            second.sampleCounter = 6;
            MainWindow window = windowWithResults(first, second);

            Private.Call(window, "calculateAggregatedResults");

            // (3 + 10) over the truncated average of 7 and 6 samples.
            Dictionary<string, float> aggregated = Private.Get<Dictionary<string, float>>(window, "AggregatedResultsDictionary");
            // The figure x is 13 / 6 ≈ 2.167, checked to three decimal places.
            Assert.Equal(13f / 6, aggregated["x"], 3);
            // Each monitor's five LDAP samples of 100 give one moving average of 100, so 200 is
            // divided by the same 6.
            Assert.Equal(200f / 6, aggregated["LDAP Searches/sec"], 3);
            UiThread.Run(() => window.Dispose());
        }

        [Fact]
        public void CardsEncodeTheirTitleOnlyAndOpenUnlessCollapsed()
        {
            // The title is HTML-encoded but the inner title and the content are not, and false
            // leaves the card open.
            string open = new CollapsableCardHtmlContent("<b>DCs</b>", new CardInnerTitle(1, 2, "of <i>all</i>"), false, "<table></table>").ToString();
            string collapsed = new CollapsableCardHtmlContent("Summary", "inner", true, "content").ToString();

            Assert.Contains("&lt;b&gt;DCs&lt;/b&gt;", open);
            Assert.Contains("of <i>all</i>", open);
            Assert.Contains("<table></table>", open);
            Assert.Contains("class=\"collapse in\"", open);
            Assert.Contains("class=\"collapse\"", collapsed);
            Assert.DoesNotContain("___", open + collapsed);
        }

        [Fact]
        public void EachCardHasItsOwnCollapseId()
        {
            Func<string, string> collapseId = html => html.Substring(html.IndexOf("id=\"collapse_") + 12, 32);

            // Two cards built from identical arguments get different collapse ids, so the id does
            // not come from the arguments alone.
            Assert.NotEqual(collapseId(new CollapsableCardHtmlContent("a", "b", true, "c").ToString()), collapseId(new CollapsableCardHtmlContent("a", "b", true, "c").ToString()));
        }

        [Fact]
        public void TablesEncodeHeadersAndCellsButTakeRowsAsTheyAre()
        {
            // createTableRow encodes each cell, while a row string passed in directly is kept as
            // it is.
            string table = new ScrollableTableHtmlContent("A&B", "<C>", new[] { TableHtmlContent.createTableRow("x<y", "1"), "<tr><td>raw</td></tr>" }).ToString();

            Assert.Contains("<th>A&amp;B</th>", table);
            Assert.Contains("<th>&lt;C&gt;</th>", table);
            Assert.Contains("<tr><td>x&lt;y</td><td>1</td></tr><tr><td>raw</td></tr>", table);
            Assert.DoesNotContain("___", table);
        }

        [Fact]
        public void PagesTakeTheirHeightInPixelsAndTheirContentAsItIs()
        {
            // The height is written in pixels, and the accordion's markup is placed in the page
            // unchanged.
            string results = new ResultsHtmlContent(300, new AccordionHtmlContent(new[] { new CollapsableCardHtmlContent("a", "b", true, "<p>c</p>") }).ToString()).ToString();
            string eula = new EulaHtmlContent(420).ToString();

            Assert.Contains("height: 300px", results);
            Assert.Contains("<p>c</p>", results);
            Assert.Contains("height: 420px", eula);
            Assert.DoesNotContain("___", results + eula);
        }
    }
}
