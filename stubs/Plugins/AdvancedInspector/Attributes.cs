// Stand-in for Advanced Inspector: its inspector attributes (they only mark code here) and RangeFloat.
using System;
using UnityEngine;

namespace AdvancedInspector
{
	/// <summary>
	/// Inspector marker attributes whose constructors drop their arguments, plus a serializable
	/// pair of min and max floats.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
	public class InspectAttribute : Attribute
	{
		public InspectAttribute() { }
		public InspectAttribute(string methodName) { }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ReadOnlyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class RangeValueAttribute : Attribute
	{
		public RangeValueAttribute(float min, float max) { }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
	public class TitleAttribute : Attribute
	{
		public TitleAttribute(FontStyle style, string message) { }
	}

	[Serializable]
	public class RangeFloat
	{
		public float min, max;
		public RangeFloat(float min, float max) { this.min = min; this.max = max; }
	}
}
