/*
 * Models a priced work item as a unit of measure plus a list of resources, each with a type, a
 * norm per unit and a price. GetAmount converts raw element quantities into the job's own unit.
 * The other methods multiply that amount by resource norms, and by prices where they compute cost.
 * JobReader fills the fields from XML.
 */
using System;
using System.Collections.Generic;

namespace FenveRex.Extentions.Export
{
	public class Job
	{
		public string Code;
		public string Unit;
		public string Name;
		
		public List<Resource> Resources;

		public Job()
		{
			// Seven is only the initial capacity; any number of resources can be added.
			Resources = new List<Resource>(7);
		}

		/// <summary>
		/// Sums Norm × amount over resources of Type 1 only, e.g. norms 2 and 0.5 with amount 3
		/// give 7.5; with no such resource it returns 0.
		/// </summary>
		public double GetHours(double amount)
		{
			double hours = 0;
			foreach (Resource r in Resources)
			{
				if (r.Type == 1)
				{
					hours += r.Norm * amount;
				}
			}
			return hours;
		}

		/// <summary>
		/// Each resource of the requested type adds Price × Norm × amount, e.g. price 10, norm 2,
		/// amount 3 adds 60.
		/// </summary>
		public double GetResourcePrice(double amount, int resourceType)
		{
			double prise = 0;
			foreach (Resource r in Resources)
			{
				if (r.Type == resourceType)
				{
					prise += r.Price*r.Norm * amount;
				}
			}
			return prise;
		}

		/// <summary>
		/// Same product as GetResourcePrice but over every resource regardless of Type.
		/// </summary>
		public double GetPrice(double amount)
		{
			double price=0;
			foreach (Resource r in Resources)
			{
				price += r.Price * r.Norm * amount;
			}
			return price;
		}

		/// <summary>
		/// Unit must be non-null. The strings are distinct, so at most one branch matches, and an
		/// unlisted unit returns 0. For example, Unit "100 m2" with area 250 gives 2.5.
		/// </summary>
		public double GetAmount(double volume, double area, double length, double weight,double count)
		{
			double amount = 0;
			if (Unit.Equals("m3")) amount = volume;
			if (Unit.Equals("10 m3")) amount = volume/10;
			if (Unit.Equals("100 m3")) amount = volume/100;
			
			if (Unit.Equals("m2")) amount = area;
			if (Unit.Equals("10 m2")) amount = area/10;
			if (Unit.Equals("100 m2")) amount = area/100;

			if (Unit.Equals("m")) amount = length;
			if (Unit.Equals("10 m")) amount = length / 10;
			if (Unit.Equals("100 m")) amount = length / 100;

			if (Unit.Equals("vnt.")) amount = count;
			if (Unit.Equals("10 vnt.")) amount = count / 10;
			if (Unit.Equals("100 vnt.")) amount = count / 100;

			if (Unit.Equals("t")) amount = weight;

			return amount;
		}
	}
}
