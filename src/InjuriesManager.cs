/*
 * Loads injury tables from JSON in Awake and answers random queries about them: where a hit lands
 * and how severe the resulting injury is. Awake fills three stores in order: the hit weights from
 * injuryData.json, the effect list and ID dictionary from injuryEffects.json, and the Injuries
 * lists keyed by body location from injuries.json. GetRandomCategory and GetRandomLocation walk
 * cumulative weight thresholds. GetNewInjury and GetInjuryByTierOffset pick entries from the
 * Injuries lists, and HandleLogic turns a character's active injuries into effect records. Every
 * query reads state that Awake sets, so Awake has to run first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

internal class InjuriesManager : MonoBehaviour
{
	public InjuriesManager()
	{
	}

		/// <summary>
		/// Returns the live list, not a copy; it holds the successfully parsed effects in file
		/// order, including any that share an ID.
		/// </summary>
		public IList<InjuryEffectJsonObject> InjuryEffects
		{
			get
			{
				return this._injuryEffects;
			}
		}



		/// <summary>
		/// This property and the next two read straight from the weights parsed in Awake, so they
		/// have values only once Awake has run.
		/// </summary>
		public float CritChanceToCauseInjury
		{
			get
			{
				return this.InjuryHitPerc.DamageIntakeToCauseInjuryPerc;
			}
		}

		public float ChanceToGetInjuryFromStrongHit
		{
			get
			{
				return this.InjuryHitPerc.ChanceToGetInjuryFromStrongHit;
			}
		}

		public float LacerationChance
		{
			get
			{
				return this.InjuryHitPerc.LacerationChance;
			}
		}

		/// <summary>
		/// Resolved lazily: first any InjuriesManager already in the scene, otherwise the one on a
		/// freshly instantiated Global prefab. No prefab is created during shutdown, so the getter
		/// can return null then.
		/// </summary>
		public static InjuriesManager Instance
		{
			get
			{
				if (InjuriesManager._instance == null)
				{
					InjuriesManager._instance = (UnityEngine.Object.FindObjectOfType(typeof(InjuriesManager)) as InjuriesManager);
					if (InjuriesManager._instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
					{
						GameObject global = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
						InjuriesManager._instance = global.GetComponent<InjuriesManager>();
					}
				}
				return InjuriesManager._instance;
			}
		}

		public void Awake()
		{
			// This read is outside any try, so a missing or malformed injuryData.json ends Awake
			// before either list is loaded.
			this.InjuryHitPerc = JsonConvert.DeserializeObject<InjuryHitPercJson>(File.ReadAllText(SystemsManager.Instance.DATA_FOLDER + "Systems/injuryData.json"));
			// Each returned string is parsed on its own; a failing entry is logged and skipped
			// while the rest still load.
			List<string> dataFromFiles = Utility.GetDataFromFiles(SystemsManager.Instance.DATA_FOLDER + "Systems/injuryEffects.json");
			for (int i = 0; i < dataFromFiles.Count; i++)
			{
				try
				{
					InjuryEffectJsonObject injuryEffectJsonObject = JsonConvert.DeserializeObject<InjuryEffectJsonObject>(dataFromFiles[i]);
					if (injuryEffectJsonObject != null)
					{
						// TypeEnum is the parsed form of the Type string, and HandleLogic filters
						// on it.
						injuryEffectJsonObject.TypeEnum = Utility.GetEnumFromString<InjuryEffectEnum>(injuryEffectJsonObject.Type);
						this._injuryEffects.Add(injuryEffectJsonObject);
						// The indexer overwrites, so when two effects share an ID the later one
						// wins here while both stay in the list.
						this.InjuryEffectsDictionary[injuryEffectJsonObject.ID] = injuryEffectJsonObject;
					}
				}
				catch (Exception)
				{
					Debug.LogError("Couldn't parse the injuryEffects.json file");
				}
			}
			// These parts exist on both sides of the body; each entry with one of these names is
			// stored twice, under its Left and its Right location.
			string[] hasL_R = new string[]
			{
				"Elbow",
				"Hand",
				"Shoulder",
				"Forearm",
				"Ankle",
				"Knee",
				"Thigh",
				"Hamstring"
			};
			dataFromFiles = Utility.GetDataFromFiles(SystemsManager.Instance.DATA_FOLDER + "Systems/injuries.json");
			for (int j = 0; j < dataFromFiles.Count; j++)
			{
				try
				{
					BodyPartInjuryTierJsonObject bodyPartInjuryTierJsonObject = JsonConvert.DeserializeObject<BodyPartInjuryTierJsonObject>(dataFromFiles[j]);
					if (bodyPartInjuryTierJsonObject != null)
					{
						// Laceration and Complication apply to every body category, so a copy of
						// the parsed object is keyed six times, once per BodyPartCategoryEnum value 0..5.
						// Each copy keeps its own TypeEnum, InjuryLabel and CategoryEnum.
						if (bodyPartInjuryTierJsonObject.Name == "Laceration" || bodyPartInjuryTierJsonObject.Name == "Complication")
						{
							// The original is kept aside because the loop variable is reassigned
							// to each copy, so every copy is made from the parsed original.
							BodyPartInjuryTierJsonObject sourceInjury = bodyPartInjuryTierJsonObject;
							for (int k = 0; k < (int)BodyPartCategoryEnum.TOTAL; k++)
							{
								bodyPartInjuryTierJsonObject = new BodyPartInjuryTierJsonObject(sourceInjury);
								// The location name is the category name followed by the injury
								// name; for example, Head and Laceration give HeadLaceration.
								bodyPartInjuryTierJsonObject.TypeEnum = Utility.GetEnumFromString<BodyPartLocationEnum>(((BodyPartCategoryEnum)k).ToString() + bodyPartInjuryTierJsonObject.Name);
								if (!this.Injuries.ContainsKey(bodyPartInjuryTierJsonObject.TypeEnum))
								{
									this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum] = new List<BodyPartInjuryTierJsonObject>();
								}
								// Limb copies get a side-prefixed label such as Left Arm
								// Laceration; head and mid-section copies keep the label from the
								// file.
								switch (bodyPartInjuryTierJsonObject.TypeEnum)
								{
								case BodyPartLocationEnum.HeadLaceration:
								case BodyPartLocationEnum.HeadComplication:
									bodyPartInjuryTierJsonObject.CategoryEnum = InjuryLocationCategory.head;
									break;
								case BodyPartLocationEnum.MidSectionLaceration:
								case BodyPartLocationEnum.MidSectionComplication:
									bodyPartInjuryTierJsonObject.CategoryEnum = InjuryLocationCategory.torso;
									break;
								case BodyPartLocationEnum.LeftArmLaceration:
								case BodyPartLocationEnum.LeftArmComplication:
									bodyPartInjuryTierJsonObject.InjuryLabel = "Left Arm " + bodyPartInjuryTierJsonObject.Name;
									bodyPartInjuryTierJsonObject.CategoryEnum = InjuryLocationCategory.arm;
									break;
								case BodyPartLocationEnum.RightArmLaceration:
								case BodyPartLocationEnum.RightArmComplication:
									bodyPartInjuryTierJsonObject.InjuryLabel = "Right Arm " + bodyPartInjuryTierJsonObject.Name;
									bodyPartInjuryTierJsonObject.CategoryEnum = InjuryLocationCategory.arm;
									break;
								case BodyPartLocationEnum.LeftLegLaceration:
								case BodyPartLocationEnum.LeftLegComplication:
									bodyPartInjuryTierJsonObject.InjuryLabel = "Left Leg " + bodyPartInjuryTierJsonObject.Name;
									bodyPartInjuryTierJsonObject.CategoryEnum = InjuryLocationCategory.leg;
									break;
								case BodyPartLocationEnum.RightLegLaceration:
								case BodyPartLocationEnum.RightLegComplication:
									bodyPartInjuryTierJsonObject.InjuryLabel = "Right Leg " + bodyPartInjuryTierJsonObject.Name;
									bodyPartInjuryTierJsonObject.CategoryEnum = InjuryLocationCategory.leg;
									break;
								}
								this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum].Add(bodyPartInjuryTierJsonObject);
							}
						}
						else if (hasL_R.Contains(bodyPartInjuryTierJsonObject.Name))
						{
							// The file label is saved so that both sides build from it. Example:
							// label Sprain with name Knee becomes Sprain (Left Knee) under
							// LeftKnee and Sprain (Right Knee) under RightKnee.
							string label = bodyPartInjuryTierJsonObject.InjuryLabel;
							bodyPartInjuryTierJsonObject.CategoryEnum = Utility.GetEnumFromString<InjuryLocationCategory>(bodyPartInjuryTierJsonObject.Category);
							bodyPartInjuryTierJsonObject.TypeEnum = Utility.GetEnumFromString<BodyPartLocationEnum>("Left" + bodyPartInjuryTierJsonObject.Name);
							bodyPartInjuryTierJsonObject.InjuryLabel = label + " (Left " + bodyPartInjuryTierJsonObject.Name + ")";
							if (!this.Injuries.ContainsKey(bodyPartInjuryTierJsonObject.TypeEnum))
							{
								this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum] = new List<BodyPartInjuryTierJsonObject>();
							}
							this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum].Add(bodyPartInjuryTierJsonObject);
							// A new object is made so that setting the Right type and label leaves
							// the Left entry already stored untouched.
							bodyPartInjuryTierJsonObject = new BodyPartInjuryTierJsonObject(bodyPartInjuryTierJsonObject);
							bodyPartInjuryTierJsonObject.TypeEnum = Utility.GetEnumFromString<BodyPartLocationEnum>("Right" + bodyPartInjuryTierJsonObject.Name);
							bodyPartInjuryTierJsonObject.InjuryLabel = label + " (Right " + bodyPartInjuryTierJsonObject.Name + ")";
							if (!this.Injuries.ContainsKey(bodyPartInjuryTierJsonObject.TypeEnum))
							{
								this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum] = new List<BodyPartInjuryTierJsonObject>();
							}
							this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum].Add(bodyPartInjuryTierJsonObject);
						}
						else
						{
							// Other names map directly to a location, such as Skull. Lists keep
							// file order, and GetNewInjury and GetInjuryByTierOffset index by
							// position, so an entry's position stands in for its tier there.
							bodyPartInjuryTierJsonObject.CategoryEnum = Utility.GetEnumFromString<InjuryLocationCategory>(bodyPartInjuryTierJsonObject.Category);
							bodyPartInjuryTierJsonObject.TypeEnum = Utility.GetEnumFromString<BodyPartLocationEnum>(bodyPartInjuryTierJsonObject.Name);
							if (!this.Injuries.ContainsKey(bodyPartInjuryTierJsonObject.TypeEnum))
							{
								this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum] = new List<BodyPartInjuryTierJsonObject>();
							}
							this.Injuries[bodyPartInjuryTierJsonObject.TypeEnum].Add(bodyPartInjuryTierJsonObject);
						}
					}
				}
				catch (Exception)
				{
					Debug.LogError("Couldn't parse the injuries.json file");
				}
			}
		}

		/// <summary>
		/// Uses cumulative thresholds: each category's weight is added to the running total, and
		/// the first total at or above the roll wins. With Head 0.1 and LeftArm 0.15, a roll of 0.2
		/// passes 0.1 but not 0.25, which gives LeftArm. Any roll above the LeftLeg total goes to
		/// RightLeg.
		/// </summary>
		public BodyPartCategoryEnum GetRandomCategory(BaseClass character)
		{
			float num = UnityEngine.Random.Range(0f, 1f);
			float num2 = this.InjuryHitPerc.Head;
			float num3 = this.InjuryHitPerc.LeftArm + num2;
			float num4 = this.InjuryHitPerc.RightArm + num3;
			float num5 = this.InjuryHitPerc.MidSection + num4;
			float num6 = this.InjuryHitPerc.LeftLeg + num5;
			float num7 = this.InjuryHitPerc.RightLeg + num6;
			if (num <= num2)
			{
				return BodyPartCategoryEnum.Head;
			}
			if (num <= num3)
			{
				return BodyPartCategoryEnum.LeftArm;
			}
			if (num <= num4)
			{
				return BodyPartCategoryEnum.RightArm;
			}
			if (num <= num5)
			{
				return BodyPartCategoryEnum.MidSection;
			}
			if (num <= num6)
			{
				return BodyPartCategoryEnum.LeftLeg;
			}
			return BodyPartCategoryEnum.RightLeg;
		}

		/// <summary>
		/// Makes two rolls: the first picks the category with the same thresholds as
		/// GetRandomCategory, and the second picks a part inside it. Both arms share the Elbow,
		/// Hand, Shoulder and Forearm weights, and both legs share Ankle, Knee, Thigh and
		/// Hamstring, so the side comes only from the first roll.
		/// </summary>
		public BodyPartLocationEnum GetRandomLocation(BaseClass character)
		{
			float num = UnityEngine.Random.Range(0f, 1f);
			float num2 = this.InjuryHitPerc.Head;
			float num3 = this.InjuryHitPerc.LeftArm + num2;
			float num4 = this.InjuryHitPerc.RightArm + num3;
			float num5 = this.InjuryHitPerc.MidSection + num4;
			float num6 = this.InjuryHitPerc.LeftLeg + num5;
			float num7 = this.InjuryHitPerc.RightLeg + num6;
			if (num <= num2)
			{
				// This is a fresh roll, independent of the first. With Skull 0.3 and LeftEye 0.1,
				// a roll of 0.35 gives LeftEye; anything past the Neck total becomes Concussion,
				// because the last part of each group takes the remainder.
				num = UnityEngine.Random.Range(0f, 1f);
				float num8 = this.InjuryHitPerc.Skull;
				float num9 = this.InjuryHitPerc.LeftEye + num8;
				float num10 = this.InjuryHitPerc.RightEye + num9;
				float num11 = this.InjuryHitPerc.LeftEar + num10;
				float num12 = this.InjuryHitPerc.RightEar + num11;
				float num13 = this.InjuryHitPerc.Nose + num12;
				float num14 = this.InjuryHitPerc.Jaw + num13;
				float num15 = this.InjuryHitPerc.Neck + num14;
				float num16 = this.InjuryHitPerc.Concussion + num15;
				if (num <= num8)
				{
					return BodyPartLocationEnum.Skull;
				}
				if (num <= num9)
				{
					return BodyPartLocationEnum.LeftEye;
				}
				if (num <= num10)
				{
					return BodyPartLocationEnum.RightEye;
				}
				if (num <= num11)
				{
					return BodyPartLocationEnum.LeftEar;
				}
				if (num <= num12)
				{
					return BodyPartLocationEnum.RightEar;
				}
				if (num <= num13)
				{
					return BodyPartLocationEnum.Nose;
				}
				if (num <= num14)
				{
					return BodyPartLocationEnum.Jaw;
				}
				if (num <= num15)
				{
					return BodyPartLocationEnum.Neck;
				}
				return BodyPartLocationEnum.Concussion;
			}
			else if (num <= num3)
			{
				num = UnityEngine.Random.Range(0f, 1f);
				float num17 = this.InjuryHitPerc.Elbow;
				float num18 = this.InjuryHitPerc.Hand + num17;
				float num19 = this.InjuryHitPerc.Shoulder + num18;
				float num20 = this.InjuryHitPerc.Forearm + num19;
				if (num <= num17)
				{
					return BodyPartLocationEnum.LeftElbow;
				}
				if (num <= num18)
				{
					return BodyPartLocationEnum.LeftHand;
				}
				if (num <= num19)
				{
					return BodyPartLocationEnum.LeftShoulder;
				}
				return BodyPartLocationEnum.LeftForearm;
			}
			else if (num <= num4)
			{
				num = UnityEngine.Random.Range(0f, 1f);
				float num21 = this.InjuryHitPerc.Elbow;
				float num22 = this.InjuryHitPerc.Hand + num21;
				float num23 = this.InjuryHitPerc.Shoulder + num22;
				float num24 = this.InjuryHitPerc.Forearm + num23;
				if (num <= num21)
				{
					return BodyPartLocationEnum.RightElbow;
				}
				if (num <= num22)
				{
					return BodyPartLocationEnum.RightHand;
				}
				if (num <= num23)
				{
					return BodyPartLocationEnum.RightShoulder;
				}
				return BodyPartLocationEnum.RightForearm;
			}
			else if (num <= num5)
			{
				num = UnityEngine.Random.Range(0f, 1f);
				float num25 = this.InjuryHitPerc.RibCageLeft;
				float num26 = this.InjuryHitPerc.RibCageRight + num25;
				float num27 = this.InjuryHitPerc.Spine + num26;
				float num28 = this.InjuryHitPerc.CollarBone + num27;
				float num29 = this.InjuryHitPerc.Heart + num28;
				float num30 = this.InjuryHitPerc.Groin + num29;
				float num31 = this.InjuryHitPerc.Sternum + num30;
				if (num <= num25)
				{
					return BodyPartLocationEnum.RibCageLeft;
				}
				if (num <= num26)
				{
					return BodyPartLocationEnum.RibCageRight;
				}
				if (num <= num27)
				{
					return BodyPartLocationEnum.Spine;
				}
				if (num <= num28)
				{
					return BodyPartLocationEnum.CollarBone;
				}
				if (num <= num29)
				{
					return BodyPartLocationEnum.Heart;
				}
				if (num <= num30)
				{
					return BodyPartLocationEnum.Groin;
				}
				return BodyPartLocationEnum.Sternum;
			}
			else if (num <= num6)
			{
				num = UnityEngine.Random.Range(0f, 1f);
				float num32 = this.InjuryHitPerc.Ankle;
				float num33 = this.InjuryHitPerc.Knee + num32;
				float num34 = this.InjuryHitPerc.Thigh + num33;
				float num35 = this.InjuryHitPerc.Hamstring + num34;
				if (num <= num32)
				{
					return BodyPartLocationEnum.LeftAnkle;
				}
				if (num <= num33)
				{
					return BodyPartLocationEnum.LeftKnee;
				}
				if (num <= num34)
				{
					return BodyPartLocationEnum.LeftThigh;
				}
				return BodyPartLocationEnum.LeftHamstring;
			}
			else
			{
				num = UnityEngine.Random.Range(0f, 1f);
				float num36 = this.InjuryHitPerc.Ankle;
				float num37 = this.InjuryHitPerc.Knee + num36;
				float num38 = this.InjuryHitPerc.Thigh + num37;
				float num39 = this.InjuryHitPerc.Hamstring + num38;
				if (num <= num36)
				{
					return BodyPartLocationEnum.RightAnkle;
				}
				if (num <= num37)
				{
					return BodyPartLocationEnum.RightKnee;
				}
				if (num <= num38)
				{
					return BodyPartLocationEnum.RightThigh;
				}
				return BodyPartLocationEnum.RightHamstring;
			}
		}

		/// <summary>
		/// Forwards to the three-argument overload with force1TierIncrease set to false.
		/// </summary>
		public BodyPartInjuryTier GetNewInjury(BodyPartInjuryTier curInjury, BodyPartLocationEnum location)
		{
			return this.GetNewInjury(curInjury, location, false);
		}

		/// <summary>
		/// If the current injury names a follow-on location, returns that location's tier-0 entry.
		/// Otherwise it rolls a rank from the size of the location's list and moves that many tiers
		/// up from the current injury, or takes the rank-th entry for a new injury. The result is
		/// always wrapped in a new BodyPartInjuryTier.
		/// </summary>
		public BodyPartInjuryTier GetNewInjury(BodyPartInjuryTier curInjury, BodyPartLocationEnum location, bool force1TierIncrease)
		{
			BodyPartInjuryTierJsonObject bodyPartInjuryTierJsonObject = null;
			// TOTAL marks the absence of a follow-on location; a named location must also have a
			// key in Injuries, or the indexer throws.
			if (curInjury != null && curInjury.NextInjuryEnum != BodyPartLocationEnum.TOTAL && this.Injuries[curInjury.NextInjuryEnum].Count > 0)
			{
				bodyPartInjuryTierJsonObject = this.Injuries[curInjury.NextInjuryEnum].Find((BodyPartInjuryTierJsonObject inj) => { return inj.InjuryTier == 0; });
			}
			else
			{
				List<BodyPartInjuryTierJsonObject> list = this.Injuries[location];
				int count = list.Count;
				int rank;
				// Rank odds by list size: one entry always gives rank 1; two give 95% and 5%;
				// three give 90%, 9% and 1%; four or more give 90%, 8.5%, 1.45% and 0.05%. A new
				// injury therefore never starts past the fourth entry.
				if (count == 1)
				{
					rank = 1;
				}
				else if (count == 2)
				{
					float roll = UnityEngine.Random.Range(0f, 1f);
					if (roll <= 0.95f)
					{
						rank = 1;
					}
					else
					{
						rank = 2;
					}
				}
				else if (count == 3)
				{
					float roll = UnityEngine.Random.Range(0f, 1f);
					if (roll <= 0.9f)
					{
						rank = 1;
					}
					else if (roll <= 0.99f)
					{
						rank = 2;
					}
					else
					{
						rank = 3;
					}
				}
				else
				{
					float roll = UnityEngine.Random.Range(0f, 1f);
					if (roll <= 0.9f)
					{
						rank = 1;
					}
					else if (roll <= 0.985f)
					{
						rank = 2;
					}
					else if (roll < 0.9995f)
					{
						rank = 3;
					}
					else
					{
						rank = 4;
					}
				}
				if (curInjury != null)
				{
					// The target is capped at the top tier. Example: with three entries, current
					// tier 1 and rank 2, the target is min(3, 2) = 2.
					int targetTier = Mathf.Min(curInjury.InjuryTier + rank, count - 1);
					for (int i = 0; i < list.Count; i++)
					{
						if (list[i].InjuryTier == targetTier)
						{
							bodyPartInjuryTierJsonObject = list[i];
							break;
						}
					}
				}
				else
				{
					// With no current injury, rank 1 takes the first entry of the list. The list
					// must be non-empty, or this index throws.
					bodyPartInjuryTierJsonObject = list[rank - 1];
				}
				if (bodyPartInjuryTierJsonObject == null)
				{
					Debug.LogError("This should never happen but putting it here to check for errors");
					// Reached when no entry has targetTier; the entry matching the current tier is
					// used instead, which leaves the severity unchanged.
					bodyPartInjuryTierJsonObject = list.Find((BodyPartInjuryTierJsonObject f) => { return f.InjuryTier == curInjury.InjuryTier; });
				}
			}
			return new BodyPartInjuryTier(bodyPartInjuryTierJsonObject);
		}

		/// <summary>
		/// Collects one record for each matching effect on each of the character's injuries,
		/// filtered by effectTypes. Keys missing from InjuryEffectsDictionary are skipped.
		/// </summary>
		public List<InjuryEffectReasonObject> HandleLogic(InjuryEffectEnum[] effectTypes, BaseClass character)
		{
			List<InjuryEffectReasonObject> effects = new List<InjuryEffectReasonObject>();
			IList<BodyPartInjuryTier> injuries = character.GetInjuries(true);
			InjuryEffectJsonObject injuryEffectJsonObject;
			List<BodyPartInjuryTier> injuriesToWorsen = new List<BodyPartInjuryTier>();
			foreach (BodyPartInjuryTier bodyPartInjuryTier in injuries)
			{
				foreach (string key in bodyPartInjuryTier.InjuryEffects)
				{
					if (this.InjuryEffectsDictionary.TryGetValue(key, out injuryEffectJsonObject) && effectTypes.Contains(injuryEffectJsonObject.TypeEnum))
					{
						InjuryEffectReasonObject item = new InjuryEffectReasonObject
						{
							InjuryEffect = injuryEffectJsonObject,
							Location = bodyPartInjuryTier
						};
						effects.Add(item);
						if (injuryEffectJsonObject.TypeEnum != InjuryEffectEnum.ChanceToWorsenInjuryInCombat)
						{
							continue;
						}
						// Amount is the worsen chance, so 0.25 means a 25% roll. An injury
						// carrying two such effects can be queued, and worsened, twice.
						if (UnityEngine.Random.Range(0f, 1f) <= injuryEffectJsonObject.Amount)
						{
							injuriesToWorsen.Add(bodyPartInjuryTier);
							continue;
						}
						continue;
					}
				}
			}
			// Worsening waits until enumeration ends, so any changes ApplyInjuryToBodyPart makes
			// to the character's injuries happen outside the foreach.
			for (int i = 0; i < injuriesToWorsen.Count; i++)
			{
				character.ApplyInjuryToBodyPart(injuriesToWorsen[i].TypeEnum, true);
			}
			return effects;
		}

		/// <summary>
		/// Treats list position as tier. Example: current tier 2 with offset -1 reads index 1;
		/// offset -3 gives -1 and returns null. An index past the end of the list throws.
		/// </summary>
		public BodyPartInjuryTierJsonObject GetInjuryByTierOffset(BodyPartLocationEnum loc, int currentTier, int offset)
		{
			int targetTier = currentTier + offset;
			if (targetTier < 0)
			{
				return null;
			}
			return this.Injuries[loc][Mathf.Max(0, targetTier)];
		}

		/// <summary>
		/// Holds the per-category and per-part weights; they are compared against rolls in [0, 1],
		/// so they act as fractions.
		/// </summary>
		private InjuryHitPercJson InjuryHitPerc;

		private static InjuriesManager _instance;

		private List<InjuryEffectJsonObject> _injuryEffects = new List<InjuryEffectJsonObject>();

		/// <summary>
		/// Maps each effect ID to its definition; HandleLogic resolves injury effect keys here.
		/// </summary>
		public Dictionary<string, InjuryEffectJsonObject> InjuryEffectsDictionary = new Dictionary<string, InjuryEffectJsonObject>();

		/// <summary>
		/// Maps each location to its tier entries in file order; Laceration and Complication have
		/// one key per body category.
		/// </summary>
		private Dictionary<BodyPartLocationEnum, List<BodyPartInjuryTierJsonObject>> Injuries = new Dictionary<BodyPartLocationEnum, List<BodyPartInjuryTierJsonObject>>();
	}
