/*
 * Loads job definitions from XML into a dictionary keyed by job code. ReadJobFolder lists the
 * *.xml files in the "Kodai" subfolder of the given path and passes each to ReadJobFile.
 * ReadJobFile turns every job element, with its child resource elements, into a Job holding
 * Resource objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

namespace FenveRex.Extentions.Export
{
	public class JobReader
	{


		public static void ReadJobFolder(Dictionary<string,Job>jobDic,string path)
		{
			string fullPath = Path.Combine(path,"Kodai");
			DirectoryInfo dirInfo = new DirectoryInfo(fullPath);
			FileInfo[] files = dirInfo.GetFiles("*.xml");
			foreach (FileInfo fileInf in files)
			{
				ReadJobFile(jobDic,fileInf.FullName);
			}
		}

		public static void ReadJobFile(Dictionary<string,Job> jobDic, string fileName)
		{
			// Makes double.Parse read "." as the decimal separator; the culture stays set on the
			// calling thread after this returns.
			Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
			XmlDocument doc = new XmlDocument();
			// With no resolver, the load does not fetch external DTDs or entities.
			doc.XmlResolver = null;
			doc.Load(fileName);
			XmlNodeList jobList = doc.SelectNodes("//job");
			foreach (XmlNode jobNode in jobList)
			{
				Job job = new Job();
				// Every child node is read as a resource, so each needs type, norm, price, name,
				// code and unit attributes. A missing one makes the Value access throw and stops
				// the rest of the file.
				foreach (XmlNode resNode in jobNode.ChildNodes)
				{
					Resource r = new Resource();
					r.Type = int.Parse(resNode.Attributes["type"].Value);
					r.Norm = double.Parse(resNode.Attributes["norm"].Value);
					r.Price = double.Parse(resNode.Attributes["price"].Value);
					r.Name=resNode.Attributes["name"].Value;
					r.Code = resNode.Attributes["code"].Value;
					r.Unit=resNode.Attributes["unit"].Value;
					job.Resources.Add(r);
				}
				job.Code = jobNode.Attributes["code"].Value;
				job.Unit = jobNode.Attributes["unit"].Value;
				job.Name = jobNode.Attributes["name"].Value;
				// Trailing spaces are removed so the unit can match the exact strings compared in
				// Job.GetAmount.
				job.Unit = job.Unit.TrimEnd();
				// A code already present keeps its first Job, and later duplicates are dropped
				// silently.
				if (!jobDic.ContainsKey(job.Code))
				{
					jobDic.Add(job.Code, job);
				}
			}
		}
	}
}
