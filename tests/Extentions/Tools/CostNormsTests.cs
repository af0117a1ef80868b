/*
 * Runs CostNorms on wall 201 of tools.xml and checks the amount, hours and price it reports for
 * each job. A second test writes a small job file to a temporary path and checks how JobReader and
 * Job behave with it.
 */
using System.Collections.Generic;
using System.IO;
using FenveRex.Extentions.Export;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Tools
{
    /// <summary>
    /// Tests in this collection run one after another, not in parallel.
    /// </summary>
    [Collection("007 tools")]
    public class CostNormsTests
    {
        [Fact]
        public void CostNormsCommandGivesAmountHoursAndPriceOfEachJobForThePickedWall()
        {
            var host = AddinHost.Start("tools.xml");
            host.QueuePicks(new[] { 201 });
            string shown = AddinHost.Run(host, "CostNorms");
            // 6 m3 of masonry: 2.5 h and 2.5*20 + 0.4*85 a unit; 30 m2 of plaster in units of 10 m2.
            Assert.Contains("201 M-101 Masonry wall: 6 m3, 15 h, 504", shown);
            // Masonry: 15 h is 6 × 2.5, and 504 is 6 × (2.5·20 + 0.4·85 = 84). Plaster: 30 m2
            // makes 3 units of 10 m2, so 9 h is 3 h a unit and 198 is 66 a unit.
            Assert.Contains("201 P-201 Wall plaster: 3 10 m2, 9 h, 198", shown);
        }

        [Fact]
        public void JobsKeepTheFirstOfACodeAndAmountsNeedTheExactUnit()
        {
            string file = Path.GetTempFileName();
            // Job A has the unit "100 m " with a trailing space, plus two resources: type 1 with
            // norm 2 and price 3 in hours, and type 2 with norm 1 and price 5. A second job reuses
            // the code A.
            File.WriteAllText(file, "<jobs><job code='A' unit='100 m ' name='first'>"
                + "<r type='1' norm='2' price='3' name='w' code='w' unit='h'/><r type='2' norm='1' price='5' name='m' code='m' unit='t'/></job>"
                + "<job code='A' unit='t' name='second'/></jobs>");
            var jobs = new Dictionary<string, Job>();
            JobReader.ReadJobFile(jobs, file);
            Job job = jobs["A"];
            // When a code repeats, the first job read is the one kept.
            Assert.Equal("first", job.Name);
            // For the unit "100 m " the amount comes out as 2.5, which is 250 in units of 100.
            Assert.Equal(2.5, job.GetAmount(0, 0, 250, 9, 1));
            // 5 h is the amount 2.5 times the norm 2 of the hour resource.
            Assert.Equal(5, job.GetHours(2.5));
            // The job's price equals the sum of the prices of its type 1 and type 2 resources for
            // the same amount.
            Assert.Equal(job.GetResourcePrice(2.5, 1) + job.GetResourcePrice(2.5, 2), job.GetPrice(2.5));
            job.Unit = "M";
            // A unit that does not match exactly gives an amount of 0.
            Assert.Equal(0, job.GetAmount(1, 1, 1, 1, 1));
            // A missing folder throws rather than leaving the dictionary as it is.
            Assert.Throws<DirectoryNotFoundException>(() => JobReader.ReadJobFolder(jobs, Path.GetTempPath() + "none"));
        }
    }
}
