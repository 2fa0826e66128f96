// Stands in for Unity's field attributes (SerializeField, HideInInspector and the inspector hints).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public abstract class PropertyAttribute : Attribute
	{
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}

	public class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}
	}

	/// <summary>
	/// Unity's TextAreaAttribute also takes and keeps minLines and maxLines; this stub has neither.
	/// </summary>
	public sealed class TextAreaAttribute : PropertyAttribute
	{
	}

	public sealed class MultilineAttribute : PropertyAttribute
	{
		public readonly int lines;

		/// <summary>
		/// Unity also has a parameterless constructor.
		/// </summary>
		public MultilineAttribute(int lines)
		{
			this.lines = lines;
		}
	}
}
