/*
 * One row of the difficulty screen. It edits the field of the master user's DifficultySettings
 * that difficultyType selects. Cycling left or right steps that field by one within its range: 0–4
 * starting lives, 0–2 checkpoint lives, or healing levels 0–2. It then refreshes this row and the
 * total on UIDifficultySettings. Populate fills four labels from text properties, and each
 * property returns "NOT SET" for a type or value it has no case for.
 */
using UnityEngine;

public class UIDifficultyOption : MonoBehaviour {

	public const int MAX_START_LIVES = 4;
	public const int MAX_CHECKPOINT_LIVES = 2;
	
	public UIControllerKeys keys;
	public DifficultyType difficultyType;
	public UILabel cycleLabel;
	public UILabel descriptionLabel;
	public UILabel nameLabel;
	public UILabel percentageLabel;
	
	/// <summary>
	/// Read through the user each time, so a replaced settings object, as after a reset, is picked
	/// up.
	/// </summary>
	DifficultySettings settings { get { return UserManager.master.s.difficultySettings; } }
	
	public void OnCycleLeft() {
		switch(difficultyType) {
			case DifficultyType.LivesOnStart:
				settings.diff_startingLives = Mathf.Clamp(settings.diff_startingLives - 1, 0, 4);
				break;
			case DifficultyType.CheckPointLives:
				settings.diff_checkPointsLives = Mathf.Clamp(settings.diff_checkPointsLives - 1, 0, 2);
				break;
			case DifficultyType.CheckpointHealing:
				// Healing levels are stepped as integers; stepping left at 0 stays at 0.
				var newVal = (int)settings.diff_checkPointHealAmount;
				newVal--;
				if(newVal < 0)
					newVal = 0;
				settings.diff_checkPointHealAmount = (DifficultyLevel)newVal;
				break;
		}
		Populate();
		// The panel's total depends on every row, so it is refreshed after each change.
		UIDifficultySettings.inst.Populate();
	}
	
	public void OnCycleRight() {
		switch(difficultyType) {
			case DifficultyType.LivesOnStart:
				// Clamped, so cycling right at 4 stays at 4.
				settings.diff_startingLives = Mathf.Clamp(settings.diff_startingLives + 1, 0, 4);
				break;
			case DifficultyType.CheckPointLives:
				settings.diff_checkPointsLives = Mathf.Clamp(settings.diff_checkPointsLives + 1, 0, 2);
				break;
			case DifficultyType.CheckpointHealing:
				var newVal = (int)settings.diff_checkPointHealAmount;
				newVal++;
				// 2 is the highest integer level handled, so cycling right at High stays at High.
				if(newVal > 2)
					newVal = 2;
				settings.diff_checkPointHealAmount = (DifficultyLevel)newVal;
				break;
		}
		Populate();
		UIDifficultySettings.inst.Populate();
	}
    private void OnEnable()
    {
        // Repopulating on enable shows values changed while the row was hidden.
        Populate();
    }

    public void Populate() {
        nameLabel.text = nameString;
        descriptionLabel.text = descriptionString;
        cycleLabel.text = cycleString;
        percentageLabel.text = percentageString;
    }
	
	string nameString {
		get {
			switch(difficultyType) {
				case DifficultyType.LivesOnStart:
					return "LIVES ON START";
				case DifficultyType.CheckPointLives:
					return "LIVES PER CHECKPOINT";
				case DifficultyType.CheckpointHealing:
					return "HP PER CHECKPOINT";
			}
			return "NOT SET";
		}
	}
	
	string descriptionString {
		get {
			switch(difficultyType) {
				case DifficultyType.LivesOnStart:
					// For example, 3 gives "CHARACTERS BEGIN ADVENTURES WITH 3 EXTRA LIVES".
					return string.Format("CHARACTERS BEGIN ADVENTURES WITH {0} EXTRA LIVES", settings.diff_startingLives);
				case DifficultyType.CheckPointLives:
					return string.Format("CHECKPOINTS AWARD {0} LIVES", settings.diff_checkPointsLives);
				case DifficultyType.CheckpointHealing:
					switch(settings.diff_checkPointHealAmount) {
						case DifficultyLevel.Low:
							return "CHECKPOINTS HAVE NO HP";
						case DifficultyLevel.Medium:
							return "CHECKPOINTS HAVE 150 HP";
						case DifficultyLevel.High:
							return "CHECKPOINTS HAVE 300 HP";
					}
					// A healing level outside the three falls through to "NOT SET".
					break;
			}
			return "NOT SET";
		}
	}
	string cycleString {
		get {
			switch(difficultyType) {
				case DifficultyType.LivesOnStart:
					// The bare number is shown between the cycle arrows.
					return settings.diff_startingLives.ToString();
				case DifficultyType.CheckPointLives:
					return settings.diff_checkPointsLives.ToString();
				case DifficultyType.CheckpointHealing:
					switch(settings.diff_checkPointHealAmount) {
						case DifficultyLevel.Low:
							return "0HP";
						case DifficultyLevel.Medium:
							return "150 HP";
						case DifficultyLevel.High:
							return "300 HP";
					}
					break;
			}
			return "NOT SET";
		}
	}
	
	string percentageString {
		get {
			switch(difficultyType) {
				case DifficultyType.LivesOnStart:
					// These percentages match the XP adjustments in UIDifficultyDisplay: each
					// starting life above 2 subtracts 15 points, and each life below 2 adds 15.
					if(settings.diff_startingLives == 4) {
						return "-30%";
					}
					else if(settings.diff_startingLives == 3) {
						return "-15%";
					}
					else if(settings.diff_startingLives == 2) {
						return "+0%";
					}
					else if(settings.diff_startingLives == 1) {
						return "+15%";
					}
					else if(settings.diff_startingLives == 0) {
						return "+30%";
					}
					break;
				case DifficultyType.CheckPointLives:
					// Each checkpoint life above 1 subtracts 10 points, and each life below 1 adds
					// 10.
					if(settings.diff_checkPointsLives == 2) {
						return "-10%";
					}
					else if(settings.diff_checkPointsLives == 1) {
						return "+0%";
					}
					else if(settings.diff_checkPointsLives == 0) {
						return "+10%";
					}
					break;
				case DifficultyType.CheckpointHealing:
					// Less healing means more XP: Low +10, Medium neutral, High -10.
					if(settings.diff_checkPointHealAmount == DifficultyLevel.Low) {
						return "+10%";
					}
					else if(settings.diff_checkPointHealAmount == DifficultyLevel.Medium) {
						return "+0%";
					}
					else if(settings.diff_checkPointHealAmount == DifficultyLevel.High) {
						return "-10%";
					}
					break;
			}
			return "NOT SET";
		}
	}
}
