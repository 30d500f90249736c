using UnityEngine;

/// <summary>
/// An item that works for a limited time (time seconds left of totalDuration); its value falls with
/// the time left, from totalValue.
/// </summary>
public class TimedItem : Item
{
	public float time;
	public float totalDuration;
	public int totalValue;

	public TimedItem()
	{
		itemType = ItemType.TimedItem;
	}

	public bool itemActive
	{
		get { return time > 0f; }
	}

	/// <summary>
	/// The time left as m:ss, for example 4:05.
	/// </summary>
	public string formattedTime
	{
		get
		{
			int s = Mathf.CeilToInt(Mathf.Max(0f, time));
			return string.Format("{0}:{1:00}", s / 60, s % 60);
		}
	}

	public virtual string GetPositiveModifier(Classes c)
	{
		return string.Empty;
	}

	public virtual string GetNegativeModifier(Classes c)
	{
		return string.Empty;
	}

	public override TimedItem GetTimedItem()
	{
		return this;
	}
}
