/*
 * Finds images and video in three places, checked in order: a cache under the persistent data
 * directory, the StreamingAssets folder, and the server at Config.ServerPath. Files fetched from
 * the server are written into the cache so later calls find them on disk. Every read goes through
 * LoadFileAsWWW, which asks DownloadManagerService whether the same path is already loading and,
 * if so, waits for that result. Progress and failures are reported through the public Action
 * events, and sprites come from the serialized reward list or an asset bundle through
 * LoaderService.
 */
using System.IO;
using System.Collections;
using Trigger.Native;
using Trigger.Service;
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class is responsible of all the loading of images and video
/// </summary>
/// 
namespace Trigger.Service
{
	public class AssetLoader_Images : Service<AssetLoader_Images>
	{
								#region Events
								/// <summary>
								/// Each event starts with an empty delegate, so it can be invoked
								/// without a null check even when nobody subscribed.
								/// </summary>
								public Action<string>					FileNotFoundDownloading					= delegate {};
								public Action<string>					FileNotFoundFinishedDownloading			= delegate {};
								public Action<string, string>			FileNotFoundDownloadFailed				= delegate {};
								public Action<int>						FinishedDownloadingFile					= delegate {};
								public Action<int>						FinishedLoadingFile						= delegate {};
								public Action<string, string>			FailedFileLoad							= delegate {};
								public Action<int>						FailedFileParse							= delegate {};
								public Action<string>					FoundBrokenReference					= delegate {};
								public Action<string>					CouldntSaveFileToDisk					= delegate {};
								#endregion

								public string WritePath
								{
									get
									{
										return Application.persistentDataPath;
									}
								}

								private string BasePath
								{
									get
									{
										return FileSystemPrefix + WritePath;
									}
								}

								/// <summary>
								/// Asset names are appended to this path, to WritePath and to
								/// BasePath with no separator, so they must start with one; for
								/// example "/a.png" becomes the streaming assets path plus
								/// "/a.png".
								/// </summary>
								private string JARPath
								{
									get
									{											
										return Application.streamingAssetsPath;
									}
								}
								
								private const string FileSystemPrefix				= "file:///";
								private const string ERROR_None						= "";
								private const string ERROR_NoInternet				= "No Internet, using cached data files";
								private const string ERROR_Timeout					= "Connection Timed Out";
								private const string ERROR_BadFile					= "Couldn't Open File at ";
								private const string ERROR_BadFileNoInternet			= "Couldn't get file from server - No Internet";
								private const string ERROR_BadJson					= "Couldn't Read JSON at ";
								private const string ERROR_JsonReadTimeOut			= "Timed out reading JSON at ";
								private const string ERROR_InsufficientDiskSpace	= "Not Enough DiskSpace to save ";
								private const string ERROR_UnhandledCompressionFormat = "This file compression format is not supported";
								private const string ERROR_DataVersionMismatch		= "The app version is outdated ";
								
												private Sprite 							_mediaPinSprite;
				[SerializeField]				private List<Sprite>					_rewardSprites;	
								
								private string TempPath
								{
									get
									{
										return Application.temporaryCachePath;
									}
								}

				public 	Sprite 		MediaPinSprite 			{ get { return _mediaPinSprite; } set { _mediaPinSprite = value; } }
				public 	String 		MediaMovPath			{ get; set; }
								
								#region BaseMethods
								/// <summary>
								/// Resets the stored video path to empty whenever the service
								/// initializes.
								/// </summary>
								protected override void InitService()
								{
									MediaMovPath = string.Empty;
								}
								#endregion
								
								#region PublicMethods
								/// <summary>
								/// Linear search by sprite name; the first match wins, and null
								/// means no match.
								/// </summary>
								public Sprite GetRewardSpriteByName(string name)
								{
									for (int i = 0; i < _rewardSprites.Count; i++)
									{
										if (_rewardSprites[i].name == name)
										{
											return _rewardSprites[i];
										}
									}

									return null;
								}
								
								public Sprite GetUnscannablePosterSpriteByName(string posterTargetName)
								{
									// Only the target name is lowercased; for example "Ab" loads
									// "posters/unscannable_ab.jpg" from the bundle.
									string bundlePath = "posters/unscannable_" + posterTargetName.ToLower() + ".jpg";
									return Service<LoaderService>.I.LoadFromBundle<Sprite> (bundlePath, "solvibex_assets");
								}

								public Sprite GetHoloThumbSpriteByName(string characterName)
								{
									// Normalizes the name by dropping hyphens and spaces and
									// lowercasing it, so "Ab-Cd Ef" becomes "abcdef" and loads
									// "holo-thumbs/abcdef.png".
									characterName   = characterName.Trim( new char[] {'-', ' '} );
									characterName   = characterName.Replace("-", string.Empty);
									characterName   = characterName.Replace(" ", string.Empty);
									characterName   = characterName.ToLower();
									
									return Service<LoaderService>.I.LoadFromBundle<Sprite> ("holo-thumbs/" + characterName + ".png", "solvibex_assets");
								}

								/// <summary>
								/// Returns a bundle path rather than a sprite, using the same name
								/// normalization as GetHoloThumbSpriteByName.
								/// </summary>
								public string GetPinsByName(CollectibleSection.CollectibleType cType, string characterName)
								{
									characterName = characterName.Trim( new char[] {'-', ' '} );
									characterName = characterName.Replace("-", string.Empty);
									characterName = characterName.Replace(" ", string.Empty);
									characterName = characterName.ToLower();

									switch (cType)
									{
										case CollectibleSection.CollectibleType.AVAILABLE:
											characterName = "medals-2d/available/" + characterName + ".png";
											break;
										case CollectibleSection.CollectibleType.UNLOCKED:
											characterName = "medals-2d/unlocked/" + characterName + ".png";
											break;
										case CollectibleSection.CollectibleType.LOCKED:
											// Locked collectibles share one image, so the name is
											// ignored here.
											characterName = "medals-2d/collectible_locked.png";
											break;
									}
									
									return characterName;
								}
								
								public string GetDownloadPinsByName(string characterName)
								{
									characterName = characterName.Trim( new char[] {'-', ' '} );
									characterName = characterName.Replace("-", string.Empty);
									characterName = characterName.Replace(" ", string.Empty);
									characterName = characterName.ToLower();
									
									// For example, "Ab Cd" yields
									// "medals-2d/media_download/abcd.jpg".
									characterName = "medals-2d/media_download/" + characterName + ".jpg";
									
									return characterName;
								}

								public Sprite GetExclusiveSpriteByName(string exclusiveName)
								{
									return null;
								}
								#endregion
								
								#region PriveMethods
								public void GetVideoPathToLoad(string asset, Action<string> onComplete, Action<bool> isDownloading, bool forShare = false)
								{
									// A file found in StreamingAssets that is not meant for
									// sharing is returned with its first character cut, so
									// "/v.mp4" comes back as "v.mp4". Otherwise GetFilePath
									// resolves it with downloading enabled.
									StartCoroutine(CheckJARForFile(asset, (inJar) =>
											{
												//If we're not setting up for a share use the jar path, else get the file or download it
												if (inJar && forShare == false)
												{
													onComplete(asset.Substring(1));
												}
												else
												{
													StartCoroutine(GetFilePath(asset, onComplete, forShare, true, isDownloading));
												}
											}));
								}
		
								/// <summary>
								/// Reports through onComplete rather than a return value: a
								/// URL-form path for loading, a plain path when forShare is set, or
								/// null when the file can't be found or fetched.
								/// </summary>
								public IEnumerator GetFilePath(string asset, Action<string> onComplete, bool forShare = false, bool downloadIfNotFound = false, Action<bool> isDownloading = null)
								{
									string pathOnDisc = WritePath + asset;

									// The disk cache wins over StreamingAssets and the server.
									if(File.Exists(pathOnDisc))
									{
										onComplete(!forShare ? BasePath + asset : WritePath + asset);
										yield break;
									}

									bool inJar = false;
									
									yield return CheckJARForFile(asset, (hasFile) =>
										{
											inJar = hasFile;
										});

									if (inJar)
									{
										if (forShare)
										{
											// Share callers get plain file paths, so a file in
											// StreamingAssets is read and copied into the
											// temporary cache, and that copy's path is reported; a
											// failed read reports null.
											yield return GetFile(asset, (file, error, errorMsg) =>
													{
														onComplete( file != null ? WriteFileToTempPath( asset, file ) : null );
													});			
										}
										else
										{
											onComplete(JARPath + asset);
										}
									}
									else 
									{
										if (downloadIfNotFound)
										{
											// This is started as its own coroutine rather than
											// yielded, so this coroutine ends before the download
											// does and onComplete fires later.
											StartCoroutine(GetFile(asset, (file, error, errorMsg) =>
											{
												if(error == ErrorType.None && file != null)
												{
													// GetFile has saved the download at the cache
													// location, so that disk path is reported; a failed
													// disk write returns InsufficientDiskSpace and lands
													// in the null branch.
													onComplete(!forShare ? BasePath + asset : WritePath + asset);
												}
												else
												{
													onComplete(null);
												}
											}, isDownloading, (progress) =>
											{
												Debug.Log(progress);
											}));
										}
										else
										{
											onComplete(null);
										}
									}
								}
								
								public string WriteFileToTempPath(string path, WWW file)
								{
									return WriteFileToTempPath( path, file.bytes );
								}
								
								public string WriteFileToTempPath(string path, byte[] bytes)
								{
									// A path under the temporary cache; WriteFile creates the
									// directory.
									string tempPath = TempPath + "/" + path;
									Debug.Log("Writing to tempPath : " + tempPath);
									
									WriteFile( tempPath, bytes);
									
									return tempPath;
								}
								
								private ErrorType WriteFile( string path, byte[] contents)
								{	
									// Nothing is written unless NativeShare reports room for the
									// whole byte count.
									if ( NativeShare.IsSpaceAvailable( contents.Length ) )
									{
										FileInfo fileInfo = new FileInfo(path);
										
										if (fileInfo.Directory != null)
										{
											fileInfo.Directory.Create();
										}
										
										Stream stream = new MemoryStream(contents);
											
										// FileMode.Create overwrites any existing file. The copy
										// runs in 32 KB chunks, so 100,000 bytes take three full
										// 32,768-byte chunks plus a final 1,696.
										using (FileStream sourceStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
										{
											byte[] Buffer = new byte[32768];
											int Count;
											
											while ((Count = stream.Read(Buffer, 0, Buffer.Length)) > 0)
											{
												sourceStream.Write(Buffer, 0, Count);
											}
											sourceStream.Flush();
										}
										
										return ErrorType.None;
									}
									
									CouldntSaveFileToDisk(path);
									
									return ErrorType.InsufficientDiskSpace;
								}

								private IEnumerator CheckJARForFile(string path, Action<bool> onComplete)
								{
									// Any request error, including a missing file, is reported as
									// false, and the request is disposed after the result is
									// passed on.
									WWW jarFile = new WWW(JARPath + path);

									// Waits for the request to finish before reporting.
									yield return jarFile;

									onComplete(jarFile.error == null);
									jarFile.Dispose();
								}

								//If it's not in the cache, go to the web if we're online
								private IEnumerator GetFile(string fileLocation, Action<WWW, ErrorType, string> onComplete, Action<bool> isBeingDownloaded = null, Action<float> onProgress = null)
								{
									string path = string.Empty;
									
									string pathOnDisc = WritePath + fileLocation;
									bool needToDownloadFile = false;

									// Cached files load by URL and are not downloaded again, so
									// isBeingDownloaded later receives false.
									if(File.Exists(pathOnDisc))
									{
										path = BasePath + fileLocation;
									}
									else
									{
										WWW jarFile = null;

										yield return LoadFileAsWWW(JARPath + fileLocation, (loadedFile, fileError, fileErrorMsg) =>
													{
														jarFile = loadedFile;
													});

										// A StreamingAssets hit returns at once, without the
										// isBeingDownloaded callback or any download event.
										if (jarFile != null)
										{
											onComplete(jarFile, ErrorType.None, string.Empty);
											yield break;
										}

										//Get the file path
										path = Config.ServerPath + fileLocation;
										needToDownloadFile = true;

										// Offline requests fail here with BadFileNoInternet before
										// any server request is made.
										if(!Config.IsConnected)
										{
											FileNotFoundDownloadFailed(path, ERROR_BadFileNoInternet);

											onComplete(null, ErrorType.BadFileNoInternet, ERROR_BadFileNoInternet + path);
											yield break;
										}
										else
										{
											FileNotFoundDownloading(path);
										}
									}

									if (isBeingDownloaded != null)
									{
										//Signals to whoever requested this load if this is a new download or not
										isBeingDownloaded(needToDownloadFile);
									}

									WWW file = null;
									ErrorType error = ErrorType.None;
									string errorMsg = string.Empty;

									yield return LoadFileAsWWW(path, (loadedFile, fileError, fileErrorMsg) =>
												{
													file = loadedFile;
													error = fileError;
													errorMsg = fileErrorMsg;
												}, onProgress);

									if(file != null && error == ErrorType.None)
									{
										if(needToDownloadFile)
										{
											//We've successfully gotten this file from the server, save it to cache
											error = WriteFile(pathOnDisc, file.bytes);

											if (error == ErrorType.InsufficientDiskSpace)
											{
												errorMsg = ERROR_InsufficientDiskSpace;
											}

											FileNotFoundFinishedDownloading(path);
										}
									}
									else
									{
										// Server failures raise FileNotFoundDownloadFailed;
										// failures reading the cache raise FailedFileLoad.
										if(needToDownloadFile)
										{
											FileNotFoundDownloadFailed(path, errorMsg);
										}
										else
										{
											FailedFileLoad(path, errorMsg);
										}
									}

									onComplete(file, error, errorMsg);
								}
								
						private IEnumerator LoadFileAsWWW( string path, Action<WWW, ErrorType, string> onComplete, Action<float> onProgress = null)
						{
							//Check to see if another system is asking for the same file previously. If it is just wait for the response and use that one
							if (Service<DownloadManagerService>.I.IsFileLoading(path))
							{
								yield return WaitForFileToBeLoaded( path, onComplete, onProgress);

								yield break;
							}
							
							float timeOut = 0;
							
							Service<DownloadManagerService>.I.StartedLoadingFile(path);
							
							WWW file = new WWW ( path );
						
							{
								float lastProgressMeasure = 0;
								// The loop ends when the request finishes or the stall timer
								// trips; progress goes to DownloadManagerService only when this
								// caller passed onProgress.
								while (!file.isDone)
								{
										if (onProgress != null)
										{
											onProgress(file.progress);
											Service<DownloadManagerService>.I.OnFileLoadingProgress(path, file.progress);
										}

										// The timer runs while progress stalls and resets when it
										// advances. A load that makes no progress for about 10
										// seconds of frame time stops.
										if (file.progress <= lastProgressMeasure)
										{
											timeOut += Time.deltaTime;

											if (timeOut > 10f)
											{
												break;
											}
										}
										else
										{
											lastProgressMeasure = file.progress;
											timeOut = 0f;
										}

									yield return null;
								}
							}
							
							ErrorType error = ErrorType.None;
							string errorMsg = string.Empty;

							if (string.IsNullOrEmpty(file.error) == false || timeOut > 10f)
							{
								if (timeOut > 10f)
								{
									error = ErrorType.ConnectionTimedOut;
									errorMsg = ERROR_Timeout + " " + path;
								}
								else
								{
									error	= ErrorType.BadFile;
									errorMsg	= ERROR_BadFile + " " + path + " [" + file.error + "]";
								}
								
								Debug.Log(errorMsg);
								
								file = null;
							}
							
							// The direct caller gets the result before DownloadManagerService is
							// told that the path finished loading.
							onComplete(file, error, errorMsg);
							Service<DownloadManagerService>.I.OnFileFinishedLoading(path, file, error, errorMsg);
 						}
						
						private IEnumerator WaitForFileToBeLoaded(string path, Action<WWW, ErrorType, string> onComplete, Action<float> onProgress = null)
						{
							bool finished = false;

							WWW file = null;
							ErrorType error = ErrorType.None;
							string errorMsg = string.Empty;

							// The listener only copies the shared result and sets finished; the
							// loop below polls once per frame until that happens.
							Service<DownloadManagerService>.I.AddFileLoadListeners(path, (loadedFile, loadedFileError, loadedFileMsg) =>
										{
											finished = true;

											file = loadedFile;
											error = loadedFileError;
											errorMsg = loadedFileMsg;
										}, onProgress);

							while(finished == false)
							{
								yield return null;
							}

							onComplete(file, error, errorMsg);
						}
								#endregion
								
								#region EventListeners
				 
								#endregion
	}
}
