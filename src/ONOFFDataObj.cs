/*
 * Three data-object classes each expose one Select method that returns a report list held in
 * StaticMembers: on/off events, speeding records and land data. The DataObject attributes mark
 * these classes and methods so that designer tools can offer them as data sources.
 */
using System.Collections.Generic;
using Telerik.Reporting;
using DraraLiaLib;

namespace ReportsLibrary
{
	[System.ComponentModel.DataObjectAttribute()]
	public class ONOFFDataObj
	{
		[System.ComponentModel.DataObjectMethodAttribute(System.ComponentModel.DataObjectMethodType.Select)]
		public List<ONOFFData> GetALL()
		{
			return DraraLiaLib.StaticMembers.ONOFFList;
		}
	}
	 [System.ComponentModel.DataObjectAttribute()]
	public class SpeedDataObj
	{
		[System.ComponentModel.DataObjectMethodAttribute(System.ComponentModel.DataObjectMethodType.Select)]
		public List<SpeedData> GetALL()
		{
			return DraraLiaLib.StaticMembers.SpeedingList;
		}
	}
	
	 [System.ComponentModel.DataObjectAttribute()]
	public class LandDataObj
	{
		[System.ComponentModel.DataObjectMethodAttribute(System.ComponentModel.DataObjectMethodType.Select)]
		public List<LandData> GetALL()
		{
			return DraraLiaLib.StaticMembers.LandList;
		}
	}
}
