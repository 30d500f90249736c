/*
 * Shows the statistics page for one adventure. Populate or PopulateCampaign fills the fixed stat
 * labels at once from a cached AdventureStat and posts the adventure id to the server.
 * AdventureDetails_Complete then hands the reply text to a coroutine that fills the tags, feedback
 * and reports lists and shows or hides the blocked panel. The three list slots use the same index
 * order in loadingResults and scrollPanels: 0 tags, 1 feedback, 2 reports. Row objects are pooled:
 * CloseAllItems hides them before a fill, and rows beyond the pool are cloned from the first one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;


public class UIAdventureDetails : MonoBehaviour
{
	public UITexture mapIcon;

	public UILabel aName;
	public UILabel aVersion;
	public UILabel aGameVersion;
	
	public UILabel aPlays;
	public UILabel aCompletes;
	public UILabel aCompleted;
	public UILabel aQuits;
	public UILabel aQuitPercentage;
	public UILabel aTimeAvg;
	public UILabel aTimeShortest;
	public UILabel aTimeLongest;
	public UILabel aTimeTotal;
	public UILabel aChests;
	public UILabel aLoot;
	public UILabel aLevelups;
	public UILabel aXP;
	public UILabel aGold;
	public UILabel aKills;
	public UILabel aDeaths;
	public UILabel aLikes;
	public UILabel aNLikes;
	public UILabel aDislikes;
	public UILabel aDiff;
	/// <summary>
	/// Difficulty colour swatch, tinted from AdventureManager.diffColours and hidden when the
	/// difficulty is outside 0 to 3.
	/// </summary>
	public UIWidget aDiffColour;
	
	public UIControllerKeys closeButton;
	public UIControllerKeys startButton;
	
	/// <summary>
	/// Row pools: element 0 of each list is the template that extra rows are cloned from, and the
	/// no-results branches hide it, so each list needs at least one entry assigned.
	/// </summary>
	public List<UICreatorInfoLine> feedbackLine;
	public List<UICreatorInfoLine> reportLine;
	public List<UITagLine> tagLine;
	
	/// <summary>
	/// Index 0 is tags, 1 is feedback and 2 is reports, for both this array and loadingResults.
	/// </summary>
	public UIScrollView[] scrollPanels;
	public UILabel[] loadingResults;

	public UILabel headingTags;
	public UILabel headingReports;
	public UILabel countReports;
	
	public UILabel headingFeedback;
	public UILabel countFeedback;
	
	/// <summary>
	/// Null when no local or campaign adventure matches the id; versions then show N/A, every
	/// feedback and report counts as previous, and the reports BLOCKED field shows N/A.
	/// </summary>
	private Adventure adventure;
	private AdventureStat stat;
	
	/// <summary>
	/// Cleared by Populate and set again only when PopulateLists_Now reaches its end, on the error
	/// branch too.
	/// </summary>
	public bool isReady;
	
	[InspectorNote( "Adventure Blocked Panel", "")]
	public bool noteBlocked;
	
	public GameObject blockedPanel;
	public UIControllerKeys continueButton;
	
	public UILabel reasonLabel;
	
	void Awake()
	{
		// Starts the three list status labels blank until a request sets LOADING.
		loadingResults[0].text = string.Empty;
		loadingResults[1].text = string.Empty;
		loadingResults[2].text = string.Empty;
	}
	
	public void Populate(string id)
	{
		isReady = false;
		
		// Controller-help prompts are only updated for gamepad input.
		if(GM.theCharacter.inputMode == InputMode.Controller)
		{
			InputHelpData data = new InputHelpData();
			data.AddGamepadEntry( GamePadInput.DPAD_UD, "NAVIGATE" );
			data.AddGamepadEntry( GamePadInput.RIGHTSTICK, "SCROLL ITEMS" );
			data.AddGamepadEntry( GamePadInput.B, "BACK" );
			UIControllerDisplay.displays[0].UpdateDisplay( data, 0f, false );
		}

		// Hides rows left over from the previously shown adventure before any new rows are filled.
		CloseAllItems();

		adventure = AdventureManager.inst.adventuresLocal.Find(p=> p.id == id);
		stat = AdventureManager.inst.creatorStats.Find(p=> p.aid == id);
		
		// Without a creator stat for this id, no labels change and no request is sent.
		if(stat != null)
		{
			// The close button stays disabled until AdventureDetails_Complete re-enables it,
			// whether the request succeeds or fails.
			closeButton.SetDisabled(true);
			loadingResults[0].text = "LOADING...";
			loadingResults[1].text = "LOADING...";
			loadingResults[2].text = "LOADING...";
			
			WWWForm form = new WWWForm();
			form.AddField("id", stat.aid);
			// The reply is handled in AdventureDetails_Complete; the stat labels below are filled
			// while it is pending.
			CoroutineHandler.DataConnection( form, "http://adventures.example/api/adventure_details_retrieve3.php", AdventureDetails_Complete );
			
			aName.text = stat.aname;
			if(adventure != null)
			{
				aVersion.text = string.Format("{0}", adventure.version);
				aGameVersion.text = string.Format("{0:0.0}", adventure.gameversion);
			}else{
				aVersion.text = "N/A";
				aGameVersion.text = "N/A";
			}
			aPlays.text = string.Format("{0}", stat.plays);
			aCompletes.text = string.Format("{0}", stat.complete);
			// Example: 3 completes out of 8 plays gives 37.5%. The zero case is written directly
			// as 0%.
			if(stat.complete > 0)
			{
				aCompleted.text = string.Format("{0:0.0}%", ( (stat.complete/(float)stat.plays) *100 ) );
			}else{
				aCompleted.text = "0%";
			}
			aQuits.text = string.Format("{0}", stat.quits);
			if(stat.quits > 0)
			{
				aQuitPercentage.text = string.Format("{0:0.0}%", ( (stat.quits/(float)stat.plays) *100 ) );
			}else{
				aQuitPercentage.text = "0%";
			}
			// The raw number is cast to AdventureDifficulty for the label text, before the range
			// check that guards the colour lookup.
			aDiff.text = ((AdventureDifficulty)stat.diff).ToString().ToUpper();
			if(stat.diff > -1 && stat.diff < 4)
			{
				aDiffColour.color = AdventureManager.inst.diffColours[ stat.diff ];
				aDiffColour.cachedGameObject.SetActive(true);
			}else{
				aDiffColour.cachedGameObject.SetActive(false);
			}

			// The average run time is the total time divided by the play count.
			aTimeAvg.text = FormatTime(stat.time / (float)stat.plays);
			aTimeShortest.text = FormatTime(stat.t_min);
			aTimeLongest.text = FormatTime(stat.t_max);
			aTimeTotal.text = FormatTime(stat.time);
			aChests.text = string.Format("{0}", stat.chests);
			aLoot.text = string.Format("{0}", stat.loot);
			aLevelups.text = string.Format("{0}", stat.levels);
			aKills.text = string.Format("{0}", stat.kills);
			aDeaths.text = string.Format("{0}", stat.death);
			aGold.text = string.Format("{0}", stat.gold);
			aXP.text = string.Format("{0}", stat.xp);
			aLikes.text = string.Format("{0}", stat.likes);
			aNLikes.text = string.Format("{0}", stat.nlikes);
			aDislikes.text = string.Format("{0}", stat.dislikes);
			
			PopulateImage(id);

			// Fits the map icon into a 200-unit box, keeping its aspect ratio, using the texture
			// mapIcon holds at this point. Example: 400x300 gives m=400, n=2, size 200x150.
			float m = Mathf.Max((float)mapIcon.mainTexture.width, (float)mapIcon.mainTexture.height);
			float n = m / 200f;
			mapIcon.width = Mathf.RoundToInt((float)mapIcon.mainTexture.width / n);
			mapIcon.height = Mathf.RoundToInt((float)mapIcon.mainTexture.height / n);

			// Gives the start button controller focus.
			startButton.parentContainer.SetCurrentControl( startButton );
		}
	}

	public void PopulateImage(string id)
	{
		// The map image is read from persistent storage as m_<id>.png.
		string path = string.Format( "m_{0}.png", id );
        FileIO.LoadBytesFromPersistent(path, PopulateImage_Complete);	
	}

	public void PopulateImage_Complete(byte[] data)
	{
		// With null data, mapIcon keeps its current texture.
		if(data!=null)
		{
			// A 1x1 texture is enough because LoadImage resizes it to the decoded image.
			Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			texture.name = "MAPIMAGE ";
			texture.LoadImage(data);
			
			// Point filtering keeps the map pixels sharp when scaled; clamping stops the edges
			// from wrapping.
			texture.filterMode = FilterMode.Point;
			texture.wrapMode = TextureWrapMode.Clamp;
			texture.Apply();
			
			mapIcon.mainTexture = texture;
		}
	}
	
	
	/// <summary>
	/// Same display as Populate, but it takes the stat directly and matches it against the campaign
	/// adventures. It leaves isReady and the controller help unchanged, and it moves focus to the
	/// start button after the block.
	/// </summary>
	public void PopulateCampaign(AdventureStat stat)
	{
		CloseAllItems();

		adventure = AdventureManager.inst.adventuresCampaign.Find(p=> p.id == stat.aid);
		
		if(stat != null)
		{
			closeButton.SetDisabled(true);
			loadingResults[0].text = "LOADING...";
			loadingResults[1].text = "LOADING...";
			loadingResults[2].text = "LOADING...";
			
			WWWForm form = new WWWForm();
			form.AddField("id", stat.aid);
			CoroutineHandler.DataConnection( form, "http://adventures.example/api/adventure_details_retrieve3.php", AdventureDetails_Complete );
			
			aName.text = stat.aname;
			if(adventure != null)
			{
				aVersion.text = string.Format("{0}", adventure.version);
				aGameVersion.text = string.Format("{0:0.0}", adventure.gameversion);
			}else{
				aVersion.text = "N/A";
				aGameVersion.text = "N/A";
			}
			aPlays.text = string.Format("{0}", stat.plays);
			aCompletes.text = string.Format("{0}", stat.complete);
			if(stat.complete > 0)
			{
				aCompleted.text = string.Format("{0:0.0}%", ( (stat.complete/(float)stat.plays) *100 ) );
			}else{
				aCompleted.text = "0%";
			}
			aQuits.text = string.Format("{0}", stat.quits);
			if(stat.quits > 0)
			{
				aQuitPercentage.text = string.Format("{0:0.0}%", ( (stat.quits/(float)stat.plays) *100 ) );
			}else{
				aQuitPercentage.text = "0%";
			}
			aDiff.text = ((AdventureDifficulty)stat.diff).ToString().ToUpper();
			if(stat.diff > -1 && stat.diff < 4)
			{
				aDiffColour.color = AdventureManager.inst.diffColours[ stat.diff ];
				aDiffColour.cachedGameObject.SetActive(true);
			}else{
				aDiffColour.cachedGameObject.SetActive(false);
			}

			aTimeAvg.text = FormatTime(stat.time / (float)stat.plays);
			aTimeShortest.text = FormatTime(stat.t_min);
			aTimeLongest.text = FormatTime(stat.t_max);
			aTimeTotal.text = FormatTime(stat.time);
			aChests.text = string.Format("{0}", stat.chests);
			aLoot.text = string.Format("{0}", stat.loot);
			aLevelups.text = string.Format("{0}", stat.levels);
			aKills.text = string.Format("{0}", stat.kills);
			aDeaths.text = string.Format("{0}", stat.death);
			aGold.text = string.Format("{0}", stat.gold);
			aXP.text = string.Format("{0}", stat.xp);
			aLikes.text = string.Format("{0}", stat.likes);
			aNLikes.text = string.Format("{0}", stat.nlikes);
			aDislikes.text = string.Format("{0}", stat.dislikes);
			
            PopulateImage(stat.aid);

            float m = Mathf.Max((float)mapIcon.mainTexture.width, (float)mapIcon.mainTexture.height);
			float n = m / 200f;
			mapIcon.width = Mathf.RoundToInt((float)mapIcon.mainTexture.width / n);
			mapIcon.height = Mathf.RoundToInt((float)mapIcon.mainTexture.height / n);
		}
		
		startButton.parentContainer.SetCurrentControl( startButton );
	}
	
	public void PopulateLists(string data)
	{
		// Run as a coroutine so the rows can be built across several frames.
		StartCoroutine( PopulateLists_Now(data) );
	}

	IEnumerator PopulateLists_Now(string data)
	{


		// The reply holds four sections separated by "|||": feedback, tags, reports, blocked.
		// "A|||B|||C|||D" splits into four; any other count takes the error branch.
		string[] rawdata = data.Split( new string[]{ "|||" }, StringSplitOptions.None );
		int index = 0;

		if(rawdata.Length == 4)
		{
			{
				// Zeroed headings are set first so they still show when there is no feedback.
				headingFeedback.text = "[999999]WAS GREAT [ffffff]0    [999999]NEEDS WORK [ffffff]0    [999999]DID NOT ENJOY [ffffff]0    [999999]TOTAL [ffffff]0";
				countFeedback.text = "[999999]CURRENT [ffffff]0    [999999]PREVIOUS [ffffff]0";

				// "NO RESULTS FOUND" is the server text for an empty section.
				if(rawdata[0] != "NO RESULTS FOUND")
				{
					IList<AdventureInfoLine> rtemp = JsonReader.Deserialize<IList<AdventureInfoLine>>( rawdata[0] );
					if(rtemp != null && rtemp.Count > 0 )
					{
						index = 0;
						int[] idcount = new int[]{ 0,0,0 };
						int[] currentcount = new int[]{ 0,0 };
						for(int i=0;i<rtemp.Count;i++)
						{
							// Feedback counts as current only when its version equals the local
							// adventure's version.
							bool isCurrent = (adventure != null && adventure.version == rtemp[i].version);

							// When the pool is too short, the first row is cloned under the same
							// parent and added to the pool for later reuse.
							if(i >= feedbackLine.Count)
							{
								UICreatorInfoLine nl = GameObject.Instantiate( feedbackLine[0], feedbackLine[0]._transform.position, Quaternion.identity ) as UICreatorInfoLine;
								nl._transform.parent = feedbackLine[0]._transform.parent;
								// Resets the scale because reparenting can change the clone's
								// local scale.
								nl._transform.localScale = Vector3.one;
								feedbackLine.Add(nl);
								
								nl.Populate(index, rtemp[i], isCurrent);
								NGUITools.SetActive(nl.gameObject, true);
								nl.back.MarkAsChanged();
								// Waits one frame per row so large lists do not stall a single
								// frame.
								yield return null;
							}else{
								feedbackLine[i].Populate(index, rtemp[i], isCurrent);
								NGUITools.SetActive(feedbackLine[i].gameObject, true);
								feedbackLine[i].back.MarkAsChanged();
								yield return null;
							}

							// Each entry's id picks its category slot: 0 was great, 1 needs work,
							// 2 did not enjoy.
							idcount[rtemp[i].id]++;
							if(isCurrent)
							{
								currentcount[0]++;
							}else{
								currentcount[1]++;
							}

							index++;
						}
	
						headingFeedback.text = string.Format("[999999]WAS GREAT [ffffff]{0}   [999999]NEEDS WORK [ffffff]{1}    [999999]DID NOT ENJOY [ffffff]{2}    [999999]TOTAL [ffffff]{3}", idcount[0],idcount[1],idcount[2],rtemp.Count );
						countFeedback.text = string.Format("[999999]CURRENT [ffffff]{0}    [999999]PREVIOUS [ffffff]{1}", currentcount[0],currentcount[1]);
					}else{
						loadingResults[1].text = "NO FEEDBACK";
						NGUITools.SetActive(feedbackLine[0].gameObject, false);
					}
				}else{
					
					loadingResults[1].text = "NO FEEDBACK";
					NGUITools.SetActive(feedbackLine[0].gameObject, false);
				}
			}
			// Scrollbars are refreshed once all feedback rows are active, so they match the new
			// content size.
			scrollPanels[1].UpdateScrollbars();


			{
				headingReports.text = "[999999]OFFENSIVE CONTENT [ffffff]0   [999999]EXPLOIT [ffffff]0    [999999]CANNOT COMPLETE [ffffff]0    [999999]BLOCKED [ffffff]NO";
				countReports.text = "[999999]CURRENT [ffffff]0    [999999]PREVIOUS [ffffff]0";

				if(rawdata[2] != "NO RESULTS FOUND")
				{
					IList<AdventureInfoLine> rtemp = JsonReader.Deserialize<IList<AdventureInfoLine>>( rawdata[2] );		
					if(rtemp != null && rtemp.Count > 0 )
					{
						index = 0;
						int[] idcount = new int[]{ 0,0,0 };
						int[] currentcount = new int[]{ 0,0 };
						for(int i=0;i<rtemp.Count;i++)
						{
							
							if(i >= reportLine.Count)
							{
								UICreatorInfoLine nl = GameObject.Instantiate( reportLine[0], reportLine[0]._transform.position, Quaternion.identity ) as UICreatorInfoLine;
								nl._transform.parent = reportLine[0]._transform.parent;
								nl._transform.localScale = Vector3.one;
								reportLine.Add(nl);
								
								// Report rows always pass false for the current-version flag,
								// though current and previous are still counted below.
								nl.Populate(index, rtemp[i], false);
								NGUITools.SetActive(nl.gameObject, true);
								nl.back.MarkAsChanged();
								yield return null;
							}else{
								reportLine[i].Populate(index, rtemp[i], false);
								NGUITools.SetActive(reportLine[i].gameObject, true);
								reportLine[i].back.MarkAsChanged();
								yield return null;
							}
							
							idcount[rtemp[i].id]++;
							if(adventure != null && adventure.version == rtemp[i].version)
							{
								currentcount[0]++;
							}else{
								currentcount[1]++;
							}
							
							index++;
						}

						if(adventure != null)
						{
							// BLOCKED reads YES when adventure.reported is greater than -1.
							headingReports.text = string.Format("[999999]OFFENSIVE CONTENT [ffffff]{0}   [999999]EXPLOIT [ffffff]{1}    [999999]CANNOT COMPLETE [ffffff]{2}    [999999]BLOCKED [ffffff]{3}", idcount[0],idcount[1],idcount[2],adventure.reported>-1?"YES":"NO" );
						}else{
							headingReports.text = string.Format("[999999]OFFENSIVE CONTENT [ffffff]{0}   [999999]EXPLOIT [ffffff]{1}    [999999]CANNOT COMPLETE [ffffff]{2}    [999999]BLOCKED [ffffff]N/A", idcount[0],idcount[1],idcount[2] );
						}
						countReports.text = string.Format("[999999]CURRENT [ffffff]{0}    [999999]PREVIOUS [ffffff]{1}", currentcount[0],currentcount[1]);
					}else{
						loadingResults[2].text = "NO REPORTS";
						NGUITools.SetActive(reportLine[0].gameObject, false);
					}
				}else{

					loadingResults[2].text = "NO REPORTS";
					NGUITools.SetActive(reportLine[0].gameObject, false);
				}
			}
			scrollPanels[2].UpdateScrollbars();


			{
				headingTags.text = "[ffffff]0 [999999]USER TAGS";
				if(rawdata[1] != "NO RESULTS FOUND")
				{
					IList<AdventureTagLine> rtemp = JsonReader.Deserialize<IList<AdventureTagLine>>( rawdata[1] );		
					if(rtemp != null && rtemp.Count > 0 )
					{
						index = 0;
						headingTags.text = string.Format("[ffffff]{0} [999999]USER TAGS", rtemp.Count);

						for(int i=0;i<rtemp.Count;i++)
						{
							// Tag rows use the same pooling but do not wait between frames.
							if(i >= tagLine.Count)
							{
								UITagLine nl = GameObject.Instantiate( tagLine[0], tagLine[0]._transform.position, Quaternion.identity ) as UITagLine;
								nl._transform.parent = tagLine[0]._transform.parent;
								nl._transform.localScale = Vector3.one;
								tagLine.Add(nl);
								
								nl.Populate(index, rtemp[i]);
								NGUITools.SetActive(nl.gameObject, true);
							}else{
								tagLine[i].Populate(index, rtemp[i]);
								NGUITools.SetActive(tagLine[i].gameObject, true);
							}
							
							index++;
						}
					}else{
						loadingResults[0].text = "NO TAGS";
						NGUITools.SetActive(tagLine[0].gameObject, false);
					}
				}else{
					
					loadingResults[0].text = "NO TAGS";
					NGUITools.SetActive(tagLine[0].gameObject, false);
				}
			}
			scrollPanels[0].UpdateScrollbars();

			// The blocked section shows only its first entry's reason, uppercased; otherwise the
			// panel is closed.
			if(rawdata[3] != "NO RESULTS FOUND")
			{
				IList<AdventureBlocked> rtemp = JsonReader.Deserialize<IList<AdventureBlocked>>( rawdata[3] );		
				if(rtemp != null && rtemp.Count > 0 )
				{
					//TURN ON BLOCKED MESSAGE PANEL
					PopulateBlockedMessage( rtemp[0].reason.ToUpper(), rtemp[0].date );
				}else{
					//CLOSE THE BLOCKED MESSAGE
					CloseBllockedMessage();
				}
			}else{

				//CLOSE THE BLOCKED MESSAGE
				CloseBllockedMessage();
			}
		}else{
			// A reply without exactly four sections fills all three status labels with error text.
			loadingResults[0].text = "ERROR";
			loadingResults[1].text = "ERROR RETRIEVING DATA!";
			loadingResults[2].text = "ERROR RETRIEVING DATA!";
		}

		// The list coroutine is finished, on both the success and the error path.
		isReady = true;
	}

	/// <summary>
	/// Only hides rows; pooled rows are kept for the next fill.
	/// </summary>
	public void CloseAllItems()
	{
		for(int i=0;i<feedbackLine.Count;i++)
		{
			NGUITools.SetActive(feedbackLine[i].gameObject, false);
		}
		for(int i=0;i<reportLine.Count;i++)
		{
			NGUITools.SetActive(reportLine[i].gameObject, false);
		}
		for(int i=0;i<tagLine.Count;i++)
		{
			NGUITools.SetActive(tagLine[i].gameObject, false);
		}
	}

	/// <summary>
	/// On success, clears the loading text and starts list population; on failure, shows error
	/// text. In both cases the close button is re-enabled.
	/// </summary>
	public void AdventureDetails_Complete(string data, bool success)
	{
		if(success == true)
		{
			loadingResults[0].text = string.Empty;
			loadingResults[1].text = string.Empty;
			loadingResults[2].text = string.Empty;

			PopulateLists( data );	
			
		}else{
			loadingResults[0].text = "ERROR";
			loadingResults[1].text = "ERROR RETRIEVING DATA!";
			loadingResults[2].text = "ERROR RETRIEVING DATA!";

		}

		closeButton.SetDisabled(false);
	}
	
	/// <summary>
	/// Formats seconds as hh:mm:ss. Example: 3725 gives 01:02:05. TimeSpan.Hours excludes whole
	/// days, so 90000 gives 01:00:00. Zero or negative input gives 00:00:00.
	/// </summary>
	public string FormatTime(float time)
	{
		if(time > 0)
		{
			TimeSpan t = TimeSpan.FromSeconds( time );

			return string.Format("{0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);
		}
		return "00:00:00";
	}

	
	/// <summary>
	/// Shows the blocked panel with the given reason, or a default text when the reason is empty,
	/// and moves controller focus to its continue button.
	/// </summary>
	public void PopulateBlockedMessage(string reason, string date)
	{
		if(!string.IsNullOrEmpty(reason))
		{
			reasonLabel.text = reason;
		}else{
			reasonLabel.text = "This adventure has been blocked based on either accumulated reports from the community or due to content breaking our publishing rules.";
		}
			
		NGUITools.SetActive(blockedPanel, true);
		startButton.parentContainer.SetCurrentControl( continueButton );
	}

	/// <summary>
	/// Hides the blocked panel and returns controller focus to the start button.
	/// </summary>
	public void CloseBllockedMessage()
	{
		NGUITools.SetActive(blockedPanel, false);
		startButton.parentContainer.SetCurrentControl( startButton );
	}
}
