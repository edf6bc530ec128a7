/*
 * Builds a preview tunnel in the scene by instantiating the prefabs a TunnelDataNew describes and
 * chaining them end to end. DoPreview stores the data, places the scene-wide light, particle,
 * cookie-light and vignette prefabs, then lays out the story, loopable, outer and dragon sections
 * in that order. The story, loopable and dragon sections read the shared StartPosition and write
 * an end point back to it, so each continues where the one before stopped; story and outer layers
 * instead restart every layer from the fixed _absStartPosition. Chained pieces go through
 * updateLastPrefab, which fits them with bounds and rotation components, moves them into place,
 * records them in _currentTunnel and returns the next start point. SimulationUpdate spins the
 * recorded pieces, ClearExistingTunnel destroys them, and the remaining methods publish fog and
 * fade values as global shader properties.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TelmeLor.Complementary
{
	public class TunnelGeneratorBasic : MonoBehaviour 
	{
		/// <summary>
		/// Scene-wide instances made by GenerateGeneralPrefabs; they are kept apart from
		/// _currentTunnel and destroyed one by one in ClearExistingTunnel.
		/// </summary>
		GameObject _generalLight;
		GameObject _generalParticles;
		GameObject _cookieLights;
		GameObject _tunnelVignette;
		
		/// <summary>
		/// Layout description set by loadPreviewData; every Generate method reads it, so it must be
		/// loaded first.
		/// </summary>
		TunnelDataNew _data;
		
		public GameObject[] PrefabToGenerateList;
		public int InitalNumberToCreate;
		/// <summary>
		/// Running start point shared by the sections: story, loopable and dragon generation read
		/// it and write their end point back, so the call order in DoPreview decides where each
		/// section begins.
		/// </summary>
		public Vector3 StartPosition;
		
		/// <summary>
		/// Most recent instance; the updateLastPrefab overloads act on this field rather than on a
		/// parameter, so it must be assigned just before each call.
		/// </summary>
		GameObject _lastCreatedPrefab = null;

		/// <summary>
		/// Fixed copy of the position passed to loadPreviewData; story and outer layers restart
		/// every layer from here, whatever StartPosition has advanced to.
		/// </summary>
		Vector3 _absStartPosition;
		
		public float MaxSimulationSpeed;
		
		/// <summary>
		/// Every piece placed by the section generators, in creation order; the general prefabs are
		/// not in it. Created in GenerateStorySection.
		/// </summary>
		List<GameObject> _currentTunnel;
		
		float _FogStart;
		float _FogDensity;
		Color _FogColor;
		
		/// <summary>
		/// Cached reciprocal fade distance, pushed to the global shader property of the same name.
		/// </summary>
		float _InvFadeDistance;
		
		void Start () 
		{
			_lastCreatedPrefab = null;
			_generalLight = null;
		}
		
		void Update () 
		{
			
		}
		
		/// <summary>
		/// Order matters: GenerateStorySection creates the _currentTunnel list that later sections
		/// add to, and the loopable and dragon sections continue from the StartPosition earlier
		/// ones leave. GenerateOuterLayers leaves StartPosition untouched, so the dragon section
		/// continues from the loopable section's end.
		/// </summary>
		public void DoPreview(TunnelDataNew data, Vector3 startPosition)
		{	
			loadPreviewData(data, startPosition);
			
			GenerateGeneralPrefabs();
			GenerateStorySection();
			GenerateLoopableSection();
			GenerateOuterLayers();
			GenerateDragonSection();
		}
		
		/// <summary>
		/// Only stores state; nothing is placed until the Generate methods run.
		/// </summary>
		public void loadPreviewData(TunnelDataNew data, Vector3 startPosition)
		{
			_data = data;
			
			StartPosition = startPosition;
			
			_absStartPosition = startPosition;
		}

		/// <summary>
		/// Lays each story layer out as its own chain from _absStartPosition, so layers run side by
		/// side rather than after one another, while the lists inside a layer follow each other.
		/// StartPosition then moves to the layer end with the largest z, but only if that lies
		/// beyond it. A list is looped LoopNumber times, at random or in order, when loopable with
		/// LoopNumber above 0; otherwise each entry is placed once.
		/// </summary>
		void GenerateStoryLayers()
		{
			Vector3 StartPos = _absStartPosition;
			Vector3 MaxStartPos = _absStartPosition;

			if (_data.StoryLayers.Count == 0)
			{
				return;
			}

			TunnelPrefabData TPD;
			int createdPrefab = 1;
			int randomNumber = 0;
			int loopCount = 0;
				for ( int i = 0; i < _data.StoryLayers.Count; i++ )
				{
					for (int j = 0; j < _data.StoryLayers[i].AllLists.Count; j++)
					{
						if (_data.StoryLayers[i].AllLists[j].Loopable && _data.StoryLayers[i].AllLists[j].LoopNumber > 0)
						{
							if (_data.StoryLayers[i].AllLists[j].RandomLoop)
							{
								randomNumber = Random.Range(0, _data.StoryLayers[i].AllLists[j].AllPrefabs.Count);

								// A null pick is redrawn without counting toward LoopNumber; the
								// isANullList check ends the loop when no entry has a prefab,
								// since it could otherwise never finish.
								while (loopCount < _data.StoryLayers[i].AllLists[j].LoopNumber)
								{
									if (isANullList(_data.StoryLayers[i].AllLists[j].AllPrefabs))
									{
										break;
									}
									
									TPD = _data.StoryLayers[i].AllLists[j].AllPrefabs[randomNumber];
									
									if (TPD.prefab == null)
									{
										randomNumber = Random.Range(0, _data.StoryLayers[i].AllLists[j].AllPrefabs.Count);
										continue;
									}
									else
									{
										// The clone takes the prefab's name, dropping the
										// "(Clone)" suffix Instantiate adds.
										_lastCreatedPrefab = (GameObject)Instantiate(TPD.prefab, StartPos, TPD.prefab.transform.rotation);
										_lastCreatedPrefab.name = TPD.prefab.name;

										StartPos = updateLastPrefab(StartPos, TPD.OffsetDistance, TPD.rotation, TPD.initialRotation, TPD.localOffset);
										
										createdPrefab ++;
										loopCount++;

										randomNumber = Random.Range(0, _data.StoryLayers[i].AllLists[j].AllPrefabs.Count);
									}
								}
							}
							else
							{
								randomNumber = 0;

								// Walks the list in order and wraps around: with 3 entries and
								// LoopNumber 5 the indices are 0, 1, 2, 0, 1. Null entries are
								// stepped over without counting.
								while (loopCount < _data.StoryLayers[i].AllLists[j].LoopNumber)
								{
									if (isANullList(_data.StoryLayers[i].AllLists[j].AllPrefabs))
									{
										break;
									}

									TPD = _data.StoryLayers[i].AllLists[j].AllPrefabs[randomNumber];
									
									if (TPD.prefab == null)
									{
										randomNumber = (randomNumber + 1) % _data.StoryLayers[i].AllLists[j].AllPrefabs.Count;
										continue;
									}
									else
									{
										_lastCreatedPrefab = (GameObject)Instantiate(TPD.prefab, StartPos, TPD.prefab.transform.rotation);
										_lastCreatedPrefab.name = TPD.prefab.name;
										
										StartPos = updateLastPrefab(StartPos, TPD.OffsetDistance, TPD.rotation, TPD.initialRotation, TPD.localOffset);
										
										createdPrefab ++;
										loopCount++;
										
										randomNumber = (randomNumber + 1) % _data.StoryLayers[i].AllLists[j].AllPrefabs.Count;
									}
								}
							}
							
						}
						else
						{
							// Each entry once in list order, skipping null prefabs.
							for (int k = 0; k < _data.StoryLayers[i].AllLists[j].AllPrefabs.Count; k++)
							{
								if (isANullList(_data.StoryLayers[i].AllLists[j].AllPrefabs))
								{
									break;
								}
								
								TPD = _data.StoryLayers[i].AllLists[j].AllPrefabs[k];
								
								if (TPD.prefab == null)
								{
									continue;
								}
								else
								{
									_lastCreatedPrefab = (GameObject)Instantiate(TPD.prefab, StartPos, TPD.prefab.transform.rotation);
									_lastCreatedPrefab.name = TPD.prefab.name;
									
									StartPos = updateLastPrefab(StartPos, TPD.OffsetDistance, TPD.rotation, TPD.initialRotation, TPD.localOffset);
									
									createdPrefab ++;
								}
							}
						}

						// Reset so the next list's loop count starts from zero.
						loopCount = 0;
					}

					// Compares only z: a layer ending at z 40 beats one ending at z 30 whatever
					// their x and y. The next layer then restarts from the fixed origin.
					if (StartPos.z > MaxStartPos.z)
					{
						MaxStartPos = StartPos;
					}

					StartPos = _absStartPosition;
					createdPrefab = 0;
				}

			if (MaxStartPos.z > StartPosition.z)
			{
				StartPosition = MaxStartPos;
			}
		}

		/// <summary>
		/// Same list handling as GenerateStoryLayers, each layer again starting from
		/// _absStartPosition, but no end point is tracked and StartPosition is left unchanged, so
		/// these pieces do not shift later sections.
		/// </summary>
		void GenerateOuterLayers()
		{
			Vector3 StartPos = _absStartPosition;
			
			if (_data.OuterLayers.Count == 0)
			{
				return;
			}
			
			TunnelPrefabData TPD;
			int createdPrefab = 1;
			int randomNumber = 0;
			int loopCount = 0;
			for ( int i = 0; i < _data.OuterLayers.Count; i++ )
			{
				for (int j = 0; j < _data.OuterLayers[i].AllLists.Count; j++)
				{
					if (_data.OuterLayers[i].AllLists[j].Loopable && _data.OuterLayers[i].AllLists[j].LoopNumber > 0)
					{
						if (_data.OuterLayers[i].AllLists[j].RandomLoop)
						{
							randomNumber = Random.Range(0, _data.OuterLayers[i].AllLists[j].AllPrefabs.Count);
							
							while (loopCount < _data.OuterLayers[i].AllLists[j].LoopNumber)
							{
								if (isANullList(_data.OuterLayers[i].AllLists[j].AllPrefabs))
								{
									break;
								}
								
								TPD = _data.OuterLayers[i].AllLists[j].AllPrefabs[randomNumber];
								
								if (TPD.prefab == null)
								{
									randomNumber = Random.Range(0, _data.OuterLayers[i].AllLists[j].AllPrefabs.Count);
									continue;
								}
								else
								{
									_lastCreatedPrefab = (GameObject)Instantiate(TPD.prefab, StartPos, TPD.prefab.transform.rotation);
									_lastCreatedPrefab.name = TPD.prefab.name;
									
									StartPos = updateLastPrefab(StartPos, TPD.OffsetDistance, TPD.rotation, TPD.initialRotation, TPD.localOffset);
									
									createdPrefab ++;
									loopCount++;
									
									randomNumber = Random.Range(0, _data.OuterLayers[i].AllLists[j].AllPrefabs.Count);
								}
							}
						}
						else
						{
							randomNumber = 0;
							
							while (loopCount < _data.OuterLayers[i].AllLists[j].LoopNumber)
							{
								if (isANullList(_data.OuterLayers[i].AllLists[j].AllPrefabs))
								{
									break;
								}
								
								TPD = _data.OuterLayers[i].AllLists[j].AllPrefabs[randomNumber];
								
								if (TPD.prefab == null)
								{
									randomNumber = (randomNumber + 1) % _data.OuterLayers[i].AllLists[j].AllPrefabs.Count;
									continue;
								}
								else
								{
									_lastCreatedPrefab = (GameObject)Instantiate(TPD.prefab, StartPos, TPD.prefab.transform.rotation);
									_lastCreatedPrefab.name = TPD.prefab.name;
									
									StartPos = updateLastPrefab(StartPos, TPD.OffsetDistance, TPD.rotation, TPD.initialRotation, TPD.localOffset);
									
									createdPrefab ++;
									loopCount++;
									
									randomNumber = (randomNumber + 1) % _data.OuterLayers[i].AllLists[j].AllPrefabs.Count;
								}
							}
						}
						
					}
					else
					{
						for (int k = 0; k < _data.OuterLayers[i].AllLists[j].AllPrefabs.Count; k++)
						{
							if (isANullList(_data.OuterLayers[i].AllLists[j].AllPrefabs))
							{
								break;
							}
							
							TPD = _data.OuterLayers[i].AllLists[j].AllPrefabs[k];
							
							if (TPD.prefab == null)
							{
								continue;
							}
							else
							{
								_lastCreatedPrefab = (GameObject)Instantiate(TPD.prefab, StartPos, TPD.prefab.transform.rotation);
								_lastCreatedPrefab.name = TPD.prefab.name;
								
								StartPos = updateLastPrefab(StartPos, TPD.OffsetDistance, TPD.rotation, TPD.initialRotation, TPD.localOffset);
								
								createdPrefab ++;
							}
						}
					}
					
					loopCount = 0;
				}
				
				StartPos = _absStartPosition;
				createdPrefab = 0;
			}
		}

		/// <summary>
		/// True when no entry has a prefab, including an empty list; the generators use it to leave
		/// loops that would otherwise keep looking for a non-null entry.
		/// </summary>
		public bool isANullList(List<TunnelPrefabData> prefList)
		{
			for (int i = 0; i < prefList.Count; i++)
			{
				if (prefList[i].prefab != null)
				{
					return false;
				}
			}

			return true;
		}
		
		/// <summary>
		/// Starts at StartPosition with the optional StartLoopableTunnel piece, then lays each
		/// loopable layer as a count of pieces taken round-robin from its lists, with a random
		/// prefab from each list. The largest-z end reached across layers is tracked so
		/// EndLoopableTunnel is placed beyond every layer.
		/// </summary>
		public void GenerateLoopableSection()
		{
			Vector3 StartPos = StartPosition;

			Vector3 MaxStartPos = StartPosition;
			
			if (_data.StartLoopableTunnel != null && _data.StartLoopableTunnel.prefab != null)
			{
				_lastCreatedPrefab = (GameObject)Instantiate(_data.StartLoopableTunnel.prefab, StartPos, 
					_data.StartLoopableTunnel.prefab.transform.rotation);
				_lastCreatedPrefab.name = "StartLoopableTunnel";
				
				StartPos = updateLastPrefab(StartPos, _data.StartLoopableTunnel.OffsetDistance, _data.StartLoopableTunnel.rotation, 
				                            _data.StartLoopableTunnel.initialRotation, _data.StartLoopableTunnel.localOffset);
			}
			
			int createdPrefab = 0;
			int randomNumber;
			
			int numberToLoop = _data.PreviewNumber;
			
			for (int i = 0; i < _data.LoopableLayers.Count; i++)
			{
				createdPrefab = 0;

				// Layer 0 continues after the start piece; a later non-sequential layer resets to
				// StartPosition, the point before StartLoopableTunnel, while a sequential one
				// continues from where the previous layer ended.
				if (i > 0)
				{
					if (!_data.LoopableLayers[i].IsSequential)
					{
						StartPos = StartPosition;
					}
				}
				
				// SecondsToRepeatFor is truncated to a piece count, so 7.9 gives 7; otherwise
				// PreviewNumber pieces are used.
				if (_data.LoopableLayers[i].LimitedLoop)
				{
					numberToLoop = (int)(_data.LoopableLayers[i].SecondsToRepeatFor);
				}
				else
				{
					numberToLoop = _data.PreviewNumber;
				}
				
				if (_data.LoopableLayers[i].StartPrefab.prefab != null) 
				{
					_lastCreatedPrefab = (GameObject)Instantiate(_data.LoopableLayers[i].StartPrefab.prefab, StartPos, _data.LoopableLayers[i].StartPrefab.prefab.transform.rotation);
					_lastCreatedPrefab.name = _data.LoopableLayers[i].StartPrefab.prefab.name;
					StartPos = updateLastPrefab(StartPos, _data.LoopableLayers[i].StartPrefab.OffsetDistance, _data.LoopableLayers[i].StartPrefab.rotation, 
					                            _data.LoopableLayers[i].StartPrefab.initialRotation, _data.LoopableLayers[i].StartPrefab.localOffset);
				}

				// createdPrefab cycles through the lists: with 2 lists and 5 iterations the lists
				// used are 0, 1, 0, 1, 0. A null pick uses up an iteration without advancing the
				// list, so a layer can end with fewer than numberToLoop pieces.
				for (int j = 0; j < numberToLoop && _data.LoopableLayers[i].AllLists.Count > 0; j++)
				{
					randomNumber = Random.Range(0, _data.LoopableLayers[i].AllLists[createdPrefab].AllPrefabs.Count);
					
					if (_data.LoopableLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].prefab == null)
					{
						continue;
					}
					else
					{
						_lastCreatedPrefab = (GameObject)Instantiate(_data.LoopableLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].prefab,
							StartPos, _data.LoopableLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].prefab.transform.rotation);
						_lastCreatedPrefab.name = _data.LoopableLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].prefab.name;
						
						StartPos = updateLastPrefab(StartPos, _data.LoopableLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].OffsetDistance, 
						                            _data.LoopableLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].rotation, 
						                            _data.LoopableLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].initialRotation, 
						                            _data.LoopableLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].localOffset);
						createdPrefab = (createdPrefab + 1) % _data.LoopableLayers[i].AllLists.Count;

						if (StartPos.z > MaxStartPos.z)
						{
							MaxStartPos = StartPos;
						}
					}
				}
				
				// The end prefab follows the last looped piece of this layer and also counts
				// toward the furthest z.
				if (_data.LoopableLayers[i].EndPrefab.prefab != null)
				{
					_lastCreatedPrefab = (GameObject) Instantiate(_data.LoopableLayers[i].EndPrefab.prefab, StartPos, _data.LoopableLayers[i].EndPrefab.prefab.transform.rotation);
					_lastCreatedPrefab.name = _data.LoopableLayers[i].EndPrefab.prefab.name;
					StartPos = updateLastPrefab(StartPos, _data.LoopableLayers[i].EndPrefab.OffsetDistance, _data.LoopableLayers[i].EndPrefab.rotation, 
					                            _data.LoopableLayers[i].EndPrefab.initialRotation, _data.LoopableLayers[i].EndPrefab.localOffset);

					if (StartPos.z > MaxStartPos.z)
					{
						MaxStartPos = StartPos;
					}
				}
			}
			
			// Placed at the furthest z reached by any layer, not at the last layer's end.
			if (_data.EndLoopableTunnel != null && _data.EndLoopableTunnel.prefab != null)
			{
				_lastCreatedPrefab = (GameObject)Instantiate(_data.EndLoopableTunnel.prefab, MaxStartPos, 
					_data.EndLoopableTunnel.prefab.transform.rotation);
				_lastCreatedPrefab.name = _data.EndLoopableTunnel.prefab.name;
				
				StartPos = updateLastPrefab(MaxStartPos, _data.EndLoopableTunnel.OffsetDistance, _data.EndLoopableTunnel.rotation, 
				                            _data.EndLoopableTunnel.initialRotation, _data.EndLoopableTunnel.localOffset);
			}			
			
			// StartPosition becomes the end of EndLoopableTunnel when it exists, otherwise the end
			// of the last layer processed, which need not be the furthest one.
			StartPosition = StartPos;
		}
		
		/// <summary>
		/// Places the scene-wide prefabs at fixed spots instead of chaining them: lights at the
		/// prefab's own position, the rest from the origin shifted along z. Subtracting
		/// (0,0,-OffsetDistance) puts particles and cookie lights at z = +OffsetDistance, while the
		/// vignette ends at z = -OffsetDistance; an offset of 5 gives z 5 and z -5. None go through
		/// updateLastPrefab or into _currentTunnel.
		/// </summary>
		public void GenerateGeneralPrefabs()
		{
			if (_data.GeneralLights.prefab != null)
			{
				_generalLight = (GameObject)Instantiate(_data.GeneralLights.prefab, _data.GeneralLights.prefab.transform.position, 
				                                        _data.GeneralLights.prefab.transform.rotation);	
			}
			
			if (_data.GeneralParticles.prefab != null)
			{
				_generalParticles = (GameObject)Instantiate(_data.GeneralParticles.prefab, Vector3.zero, 
				                                            _data.GeneralParticles.prefab.transform.rotation);
				_generalParticles.transform.position -= new Vector3(0,0,-_data.GeneralParticles.OffsetDistance);
			}
			
			if (_data.CookieLights.prefab != null)
			{
				_cookieLights = (GameObject)Instantiate(_data.CookieLights.prefab, Vector3.zero, _data.CookieLights.prefab.transform.rotation);
				_cookieLights.transform.position -= new Vector3(0,0,-_data.CookieLights.OffsetDistance);	
			}

			if (_data.TunnelVignette.prefab != null)
			{
				_tunnelVignette = (GameObject)Instantiate(_data.TunnelVignette.prefab, Vector3.zero, _data.TunnelVignette.prefab.transform.rotation);
				_tunnelVignette.transform.position -= new Vector3(0,0, _data.TunnelVignette.OffsetDistance);	
			}
		}

		/// <summary>
		/// Replaces _currentTunnel before the early return, so later sections always have a list to
		/// add to; objects held by the previous list are not destroyed here.
		/// </summary>
		public void GenerateStorySection()
		{
			_currentTunnel = new List<GameObject>();
			
			Vector3 StartPos = StartPosition;

			if (_data.storyPrefabs.Count == 0 && _data.StoryLayers.Count == 0)
			{
				return;
			}

			// Story prefabs chain in order from StartPosition, nulls skipped; StartPosition
			// advances before GenerateStoryLayers, which may push it further but lays its own
			// layers from _absStartPosition.
			for (int i = 0; i < _data.storyPrefabs.Count; i++)
			{
				if (_data.storyPrefabs[i].prefab == null)
				{
					continue;
				}
				
				_lastCreatedPrefab = (GameObject)Instantiate(_data.storyPrefabs[i].prefab, StartPos, _data.storyPrefabs[i].prefab.transform.rotation);
				_lastCreatedPrefab.name = _data.storyPrefabs[i].prefab.name;
				
				StartPos = updateLastPrefab(StartPos, _data.storyPrefabs[i].OffsetDistance, _data.storyPrefabs[i].rotation, 
				                            _data.storyPrefabs[i].initialRotation, _data.storyPrefabs[i].localOffset);
			}

			StartPosition = StartPos;

			GenerateStoryLayers();
		}
		
		/// <summary>
		/// Only the OpenSpace type takes the single-piece path; every other value builds the looped
		/// dragon layers.
		/// </summary>
		public void GenerateDragonSection()
		{
			if (_data.TypeOfDragon == TunnelDataNew.DragonSectionType.OpenSpace)
			{
				GenerateDragonOpenSpace();
			}
			else
			{
				GenerateDragonLoopableSection();
			}
		}
		
		/// <summary>
		/// Mirrors GenerateLoopableSection without the outer start and end tunnel pieces.
		/// Differences: a layer with no lists still gets its start prefab but skips its loop and
		/// end prefab, the end prefab does not count toward the furthest z, and StartPosition ends
		/// at the furthest z reached rather than at the last position.
		/// </summary>
		public void GenerateDragonLoopableSection()
		{
			Vector3 StartPos = StartPosition;

			Vector3 MaxStartPos = StartPosition;
			
			int createdPrefab = 0;
			int randomNumber;
			
			int numberToLoop = _data.PreviewNumber;;
			
			for (int i = 0; i < _data.DragonLayers.Count; i++)
			{
				createdPrefab = 0;
				
				if (i > 0)
				{
					if (!_data.DragonLayers[i].IsSequential)
					{
						StartPos = StartPosition;
					}
				}
				
				if (_data.DragonLayers[i].LimitedLoop)
				{
					numberToLoop = (int)(_data.DragonLayers[i].SecondsToRepeatFor);
				}
				else
				{
					numberToLoop = _data.PreviewNumber;
				}
				
				if (_data.DragonLayers[i].StartPrefab.prefab != null) 
				{
					_lastCreatedPrefab = (GameObject)Instantiate(_data.DragonLayers[i].StartPrefab.prefab, StartPos, 
					                                             _data.DragonLayers[i].StartPrefab.prefab.transform.rotation);
					_lastCreatedPrefab.name = _data.DragonLayers[i].StartPrefab.prefab.name;
					StartPos = updateLastPrefab(StartPos, _data.DragonLayers[i].StartPrefab.OffsetDistance, 
					                            _data.DragonLayers[i].StartPrefab.rotation, 
					                            _data.DragonLayers[i].StartPrefab.initialRotation,
					                            _data.DragonLayers[i].StartPrefab.localOffset);
				}

				if (_data.DragonLayers[i].AllLists.Count == 0)
				{
					continue;
				}
				
				for (int j = 0; j < numberToLoop; j++)
				{
					randomNumber = Random.Range(0, _data.DragonLayers[i].AllLists[createdPrefab].AllPrefabs.Count);
					
					if (_data.DragonLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].prefab == null)
					{
						continue;
					}
					else
					{
						_lastCreatedPrefab = (GameObject)Instantiate(_data.DragonLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].prefab, StartPos, 
						                                             _data.DragonLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].prefab.transform.rotation);
						_lastCreatedPrefab.name = _data.DragonLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].prefab.name;
						
						StartPos = updateLastPrefab(StartPos, _data.DragonLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].OffsetDistance, 
						                            _data.DragonLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].rotation, 
						                            _data.DragonLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].initialRotation,
						                            _data.DragonLayers[i].AllLists[createdPrefab].AllPrefabs[randomNumber].localOffset);
						createdPrefab = (createdPrefab + 1) % _data.DragonLayers[i].AllLists.Count;

						if (StartPos.z > MaxStartPos.z)
						{
							MaxStartPos = StartPos;
						}
					}
				}
				
				if (_data.DragonLayers[i].EndPrefab.prefab != null)
				{
					_lastCreatedPrefab = (GameObject) Instantiate(_data.DragonLayers[i].EndPrefab.prefab, StartPos, _data.DragonLayers[i].EndPrefab.prefab.transform.rotation);
					_lastCreatedPrefab.name = _data.DragonLayers[i].EndPrefab.prefab.name;
					StartPos = updateLastPrefab(StartPos, _data.DragonLayers[i].EndPrefab.OffsetDistance, _data.DragonLayers[i].EndPrefab.rotation, 
					                            _data.DragonLayers[i].EndPrefab.initialRotation, _data.DragonLayers[i].EndPrefab.localOffset);
				}
			}
			
			StartPosition = MaxStartPos;
		}
		
		/// <summary>
		/// Places one piece at StartPosition, shifted back by OffsetDistance in z and by
		/// localOffset in x and y, and records it directly, so it gets no added bounds or rotation
		/// component and StartPosition stays where it was.
		/// </summary>
		public void GenerateDragonOpenSpace()
		{
			Vector3 StartPos = StartPosition;
			
			if (_data.OpenSpace.prefab == null)
			{
				return;
			}
			
			_lastCreatedPrefab = (GameObject)Instantiate(_data.OpenSpace.prefab, StartPos, _data.OpenSpace.prefab.transform.rotation);
			_lastCreatedPrefab.name = "OpenSpace";
			_lastCreatedPrefab.transform.position -= new Vector3(0,0,_data.OpenSpace.OffsetDistance);
			_lastCreatedPrefab.transform.position += new Vector3(_data.OpenSpace.localOffset.x,_data.OpenSpace.localOffset.y,0);
			_currentTunnel.Add(_lastCreatedPrefab);
			
			StartPosition = StartPos;
		}
		
		/// <summary>
		/// Same as the five-argument overload below, without the x/y offset.
		/// </summary>
		Vector3 updateLastPrefab(Vector3 startPosition, float offsetPosition, float angRot, float initialRot)
		{
			if (_lastCreatedPrefab.GetComponent<DrawBoundsUsingRenderer>() == null)
			{
				_lastCreatedPrefab.AddComponent<DrawBoundsUsingRenderer>();
			}
			
			_lastCreatedPrefab.GetComponent<DrawBoundsUsingRenderer>().SetStartPosition(startPosition);
			
			if (_lastCreatedPrefab.GetComponent<SimpleRotationalScript>() == null)
			{
				_lastCreatedPrefab.AddComponent<SimpleRotationalScript>();
			}
			
			_lastCreatedPrefab.GetComponent<SimpleRotationalScript>().angleOfRot = angRot;
			
			_lastCreatedPrefab.transform.RotateAround(_lastCreatedPrefab.transform.position, this.transform.forward, initialRot);
			
			_lastCreatedPrefab.transform.position -= new Vector3(0,0,offsetPosition);
			
			_currentTunnel.Add(_lastCreatedPrefab);
			
			return _lastCreatedPrefab.GetComponent<DrawBoundsUsingRenderer>().GetEndPosition();
		}
		
		/// <summary>
		/// Prepares _lastCreatedPrefab and returns where the next piece should start. It adds a
		/// DrawBoundsUsingRenderer and a SimpleRotationalScript only if missing, hands the bounds
		/// component the start point before anything moves, stores the spin angle for
		/// SimulationUpdate, turns the piece initialRot degrees about the generator's forward axis
		/// through its own position, shifts it back by offsetPosition in z and by localOffsetXY in
		/// x and y, and records it. The end position is read only after these moves.
		/// </summary>
		Vector3 updateLastPrefab(Vector3 startPosition, float offsetPosition, float angRot, float initialRot, Vector2 localOffsetXY)
		{
			if (_lastCreatedPrefab.GetComponent<DrawBoundsUsingRenderer>() == null)
			{
				_lastCreatedPrefab.AddComponent<DrawBoundsUsingRenderer>();
			}
			
			_lastCreatedPrefab.GetComponent<DrawBoundsUsingRenderer>().SetStartPosition(startPosition);
			
			if (_lastCreatedPrefab.GetComponent<SimpleRotationalScript>() == null)
			{
				_lastCreatedPrefab.AddComponent<SimpleRotationalScript>();
			}
			
			_lastCreatedPrefab.GetComponent<SimpleRotationalScript>().angleOfRot = angRot;
			
			_lastCreatedPrefab.transform.RotateAround(_lastCreatedPrefab.transform.position, this.transform.forward, initialRot);
			
			_lastCreatedPrefab.transform.position -= new Vector3(0,0,offsetPosition);
			_lastCreatedPrefab.transform.position += new Vector3(localOffsetXY.x,localOffsetXY.y,0);
			
			_currentTunnel.Add(_lastCreatedPrefab);
			
			return _lastCreatedPrefab.GetComponent<DrawBoundsUsingRenderer>().GetEndPosition();
		}

		/// <summary>
		/// Same again, with neither the initial rotation nor the x/y offset.
		/// </summary>
		Vector3 updateLastPrefab(Vector3 startPosition, float offsetPosition, float angRot)
		{
			if (_lastCreatedPrefab.GetComponent<DrawBoundsUsingRenderer>() == null)
			{
				_lastCreatedPrefab.AddComponent<DrawBoundsUsingRenderer>();
			}
			
			_lastCreatedPrefab.GetComponent<DrawBoundsUsingRenderer>().SetStartPosition(startPosition);
			
			if (_lastCreatedPrefab.GetComponent<SimpleRotationalScript>() == null)
			{
				_lastCreatedPrefab.AddComponent<SimpleRotationalScript>();
			}
			
			_lastCreatedPrefab.GetComponent<SimpleRotationalScript>().angleOfRot = angRot;
			_lastCreatedPrefab.transform.position -= new Vector3(0,0,offsetPosition);
			
			_currentTunnel.Add(_lastCreatedPrefab);
			
			return _lastCreatedPrefab.GetComponent<DrawBoundsUsingRenderer>().GetEndPosition();
		}
		/// <summary>
		/// Uses DestroyImmediate, which also works outside play mode. A missing or empty list
		/// returns before the general prefabs are destroyed as well. The list keeps its destroyed
		/// entries until GenerateStorySection replaces it.
		/// </summary>
		public void ClearExistingTunnel()
		{
			if (_currentTunnel == null)
			{
				return;
			}
			
			if (_currentTunnel.Count == 0)
			{
				return;
			}
			
			for (int i = 0; i < _currentTunnel.Count; i ++)
			{
				DestroyImmediate(_currentTunnel[i]);
			}
			
			if (_generalLight != null)
			{
				DestroyImmediate(_generalLight);
			}
			
			if (_generalParticles != null)
			{
				DestroyImmediate(_generalParticles);
			}
			
			if (_cookieLights != null)
			{
				DestroyImmediate(_cookieLights);
			}

			if (_tunnelVignette != null)
			{
				DestroyImmediate(_tunnelVignette);
			}
			
		}
		
		/// <summary>
		/// Drives each piece's SimpleRotationalScript with the given step; it reads _currentTunnel,
		/// so a preview must have been built first. Pieces without the script are skipped.
		/// </summary>
		public void SimulationUpdate(float deltaTime)
		{
			for (int i = 0; i < _currentTunnel.Count; i++)
			{
				if (_currentTunnel[i].GetComponent<SimpleRotationalScript>() != null)
				{
					_currentTunnel[i].GetComponent<SimpleRotationalScript>().ManualUpdate(deltaTime);
				}
			}
		}
		
		void SetInvFadeDistance()
		{
			Shader.SetGlobalFloat("_InvFadeDistance", _InvFadeDistance);
		}
		
		/// <summary>
		/// Stores the reciprocal: distance 50 gives 0.02. Since distance is an int, any value of 1
		/// or more takes the reciprocal, while 0 or a negative value stores 100, the same as
		/// TurnOffFadeDistance.
		/// </summary>
		public void applyFadeDistance(int distance)  
		{
			if (distance > 0.01f) 
			{
				_InvFadeDistance = (1f / distance);
			}
			else 
			{
				_InvFadeDistance = 100f;
			}
			SetInvFadeDistance();
		}
		
		/// <summary>
		/// 0.008 is what applyFadeDistance(125) would store.
		/// </summary>
		void ResetFadeDistance() 
		{
			_InvFadeDistance = 0.008f;
			SetInvFadeDistance();
		}
		
		
		void TurnOffFadeDistance() 
		{
			_InvFadeDistance = 100f;
			SetInvFadeDistance();
		}

		private void SetFogGlobalVariable() 
		{
			Shader.SetGlobalColor("_FogColor", _FogColor);
			Shader.SetGlobalFloat("_FogDensity", _FogDensity);
			Shader.SetGlobalFloat("_FogStart", _FogStart);
		}

		/// <summary>
		/// Copies the three fog values, then publishes them as global shader properties, which
		/// every shader reading them picks up.
		/// </summary>
		public void ApplyFog(TunnelFogData _fogData) 
		{
			_FogColor = _fogData.FogColor;
			_FogDensity = _fogData.FogDensity;
			_FogStart = _fogData.FogStart;

			SetFogGlobalVariable();	
		}

		/// <summary>
		/// White with zero alpha, density 0.01 and start 0.
		/// </summary>
		public void ResetFog() 
		{
			_FogColor = new Color(1f,1f,1f,0f);
			_FogDensity = 0.01f;
			_FogStart = 0f;
			SetFogGlobalVariable();
		}

		/// <summary>
		/// Only the density is zeroed; colour and start keep their last values and are pushed
		/// again.
		/// </summary>
		public void TurnOffFog() 
		{
			_FogDensity = 0f;
			SetFogGlobalVariable();
		}

		public GameObject GetGeneralParticles()
		{
			return _generalParticles;
		}
		
		public GameObject GetCookieLights()
		{
			return _cookieLights;
		}
	}
}
