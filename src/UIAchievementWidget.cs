/*
 * Fills one achievement row with its icon, title, description, progress bar and background colour.
 * It computes the given character's progress and awards the achievement to that character's user
 * once progress reaches 1 while the achievement is not yet complete. It then loads the unlocked or
 * locked icon from Resources by achievement id.
 */
using UnityEngine;

public class UIAchievementWidget : MonoBehaviour
{
	public UITexture icon;

	public UILabel achievementTitle;

	public UILabel achievementDescription;

	public UIProgressBar progressBar;

	public UILabel progressLabel;

	public UISprite backSprite;

	public Color completeColor;

	public void Populate(Achievement ac, Character c)
	{
		float percentage = AchievementManager.GetPercentage(ac.id, c);
		if (percentage >= 1f && !ac.complete)
		{
			c._user.Award(ac.id, -1f);
		}
		if (ac.complete)
		{
			this.icon.mainTexture = (Resources.Load(string.Format("Achievements/Unlocked/Icon_{0}", ac.id)) as Texture2D);
		}
		else
		{
			this.icon.mainTexture = (Resources.Load(string.Format("Achievements/Icon_{0}", ac.id)) as Texture2D);
		}
		this.achievementTitle.text = ac.name;
		this.achievementDescription.text = ac.description;
		if (this.progressBar != null)
		{
			// A percentage of -1 means there is no progress to show. The bar and label are hidden
			// in that case and for completed achievements. For example, 0.256 is shown as "25.6%".
			this.progressBar.gameObject.SetActive(percentage != -1f && !ac.complete);
			this.progressLabel.cachedGameObject.SetActive(percentage != -1f && !ac.complete);
			if (percentage != -1f)
			{
				this.progressBar.value = percentage;
				this.progressLabel.text = string.Format("{0:0.0}%", percentage * 100f);
			}
		}
		if (ac.complete)
		{
			this.backSprite.color = this.completeColor;
		}
	}
}
