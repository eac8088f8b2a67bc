/*
 * Extends the base quest with a goal count, an enemy group to hunt and a despawn timer, and turns
 * itself into a bounty cache entry stamped with the current day. Item and kill settings arrive as
 * colon-separated strings. A number that fails to parse leaves GoalAmount at 5. The item's icon is
 * read from the data folder by a coroutine run on the systems manager, and the item is then added
 * to the guild item database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class BountyQuest : Quest
{
	public BountyQuest()
	{
	}

	public CachedBounty CreateCachedBounty()
	{
		// DaysUntilExpiring starts from the template's DaysBeforeExpiring and DayQuestReceived
		// from the world's current day count, so the entry's age is measured from this call.
		return new CachedBounty
		{
			Name = this.Name,
			Bounty = this,
			Description = this.Description,
			ShortDescription = this.ShortDescription,
			DaysUntilExpiring = this.DaysBeforeExpiring,
			ProgressGoal = this.GoalAmount,
			DayQuestReceived = WorldInfo.Instance.CurrentDaySinceStartOfTime
		};
	}

	public override void SetQuestItem(string variable)
	{
		SystemsManager.Instance.StartChildCoroutine(this._loadQuestItem(variable));
	}

	private IEnumerator _loadQuestItem(string variable)
	{
		if (variable != string.Empty)
		{
			int NAME = 0;
			int DESC = 1;
			int IMG = 2;
			int AMOUNT = 3;
			// Expects exactly four fields, name:description:image:amount; for example "Fang:A
			// wolf's fang:fang_icon:10" sets GoalAmount to 10 and loads
			// Items/Unique/fang_icon.png.
			string[] parameters = variable.Split(new char[]
			{
				':'
			});
			if (parameters.Length != 4)
			{
				Debug.Log("Tried to create an item for quest " + this.NodeName + " but gave invalid params");
			}
			else if (!int.TryParse(parameters[AMOUNT], out this.GoalAmount))
			{
				Debug.LogError("Tried to parse the bounty quest item tags but failed. Defaulting to 5");
				this.GoalAmount = 5;
			}
			else
			{
				Texture2D img = null;
				using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + SystemsManager.Instance.DATA_FOLDER + "Items/Unique/" + parameters[IMG] + ".png"))
				{
					yield return uwr.SendWebRequest();
					if (uwr.isNetworkError || uwr.isHttpError)
					{
						Debug.Log(uwr.error);
					}
					else
					{
						img = DownloadHandlerTexture.GetContent(uwr);
					}
				}
				if (img != null)
				{
					img.filterMode = FilterMode.Point;
					Sprite sprite = Sprite.Create(img, new Rect(0f, 0f, (float)img.width, (float)img.height), Vector2.zero);
					Item item = new Item(parameters[NAME], parameters[DESC], sprite, 1, ItemType.None, string.Empty, new List<ItemAttribute>(), ShortGuid.NewGuid(), RarityTier.Common);
					this.QuestItem = item.uniqueID;
					GuildManager.Instance.ItemDataBase.itemList.Add(item);
				}
			}
		}
		yield break;
	}

	public void SetDespawnTime(int days)
	{
		this.DespawnTimer = days;
	}

	public void SetKillTags(string prop)
	{
		string[] tags = prop.Split(new char[]
		{
			':'
		});
		string targetType = tags[0];
		// Only the Skeleton target is recognised; any other type returns early and leaves both
		// EnemyBountyGroup and GoalAmount as they were.
		if (targetType == "Skeleton")
		{
			this.EnemyBountyGroup = EnemyGroupClassification.SKELETON;
		}
		else
		{
			return;
		}
		if (!int.TryParse(tags[1], out this.GoalAmount))
		{
			Debug.LogError("Tried to parse the kill tags for a bounty quest but failed. Defaulting to 5");
			this.GoalAmount = 5;
		}
	}

	public int DespawnTimer;

	public QuestState CurrentQuestState;

	public CityDetails CityAssociatedWithQuest;

	public SimRulingHouse HouseAssociatedWithQuest;

	public EnemyGroupClassification EnemyBountyGroup = EnemyGroupClassification.NONE;

	public int GoalAmount = 5;
}
