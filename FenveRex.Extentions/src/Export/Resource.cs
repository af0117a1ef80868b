namespace FenveRex.Extentions.Export
{
	/// <summary>
	/// One resource of a job, as JobReader reads it from a child node of a job: its type (1 counts
	/// as work hours in Job.GetHours), norm per unit of the job, price per unit of the resource,
	/// name, code and unit.
	/// </summary>
	public class Resource
	{
		public int Type;
		public double Norm;
		public double Price;
		public string Name;
		public string Code;
		public string Unit;
	}
}
