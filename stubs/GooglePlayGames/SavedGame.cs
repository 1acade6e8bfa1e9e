// Stands in for Google Play Games' saved games: kept in memory, each call answers Success.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi.SavedGame
{
	/// <summary>
	/// Only Success exists here, unlike Google Play Games, whose status also has failure values
	/// such as a timeout or an authentication error.
	/// </summary>
	public enum SavedGameRequestStatus { Success }

	public enum ConflictResolutionStrategy { UseLongestPlaytime }

	public interface ISavedGameMetadata
	{
		string Filename { get; }
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
	}

	// Only the data is kept: nothing reads the metadata's description, time or cover.
	public class SavedGameMetadataUpdate
	{
		public class Builder
		{
			/// <summary>
			/// These three builder methods ignore their arguments, while the real builder records
			/// the played time, description and cover image in the update.
			/// </summary>
			public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
			{
				return this;
			}

			public Builder WithUpdatedDescription(string description)
			{
				return this;
			}

			public Builder WithUpdatedPngCoverImage(byte[] pngData)
			{
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate();
			}
		}
	}

	class SavedGameMetadata : ISavedGameMetadata
	{
		public string Filename { get; set; }
	}

	// The saved games outlive the platform instance, as a cloud store would.
	class SavedGameClient : ISavedGameClient
	{
		static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			if (!files.ContainsKey(filename))
				files[filename] = new byte[0];
			callback(SavedGameRequestStatus.Success, new SavedGameMetadata { Filename = filename });
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			files[metadata.Filename] = updatedBinaryData;
			callback(SavedGameRequestStatus.Success, metadata);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			completedCallback(SavedGameRequestStatus.Success, files[metadata.Filename]);
		}
	}
}
