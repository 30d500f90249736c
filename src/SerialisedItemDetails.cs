/// <summary>
/// A character's own adjustment of one customisation item (by id): the offset and scale of the item,
/// and of the helmet worn over it (offsetH, scaleH).
/// </summary>
public class SerialisedItemDetails
{
	public string id = string.Empty;
	public float offset;
	public float scale;
	public float offsetH;
	public float scaleH;

	/// <summary>
	/// Starts from the item's own defaults; a null item gives an empty entry.
	/// </summary>
	public void SerialiseFrom(CustomisationItem item)
	{
		if (item == null)
		{
			return;
		}
		id = item.id;
		offset = item.posYoffset;
		scale = item.scaleMultiplier;
		offsetH = 0f;
		scaleH = 0f;
	}
}
