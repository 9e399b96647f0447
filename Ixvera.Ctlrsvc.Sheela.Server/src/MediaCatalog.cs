/*
 * Looks up RGB colour and thickness for a media description in the media catalog service and
 * caches each result per key, misses included. Lookups are asserted to run on the active object
 * thread, and CatalogChanged clears the cache by scheduling on that thread, so the dictionary is
 * only touched there. Connect must run before any lookup, because it creates the catalog session
 * that opens the iterator. NoMediaLookup answers null for every key and lets a converter work
 * without the catalog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvera.IFace.Mcat;
using Ixvera.Ctlrsvc.Sheela.Lib.IFaces;
using Ixvera.Ctlrsvc.Sheela.Lib.Values;
using Ixvera.IFace.Sheelai;
using Ixvera.Proglibs.Dus;
using AO = Ixvera.IFace.AO;
using MediaDescription = Ixvera.IFace.Sheelai.MediaDescription;
using MediaTab = Ixvera.IFace.Sheelai.MediaTab;

namespace Ixvera.Ctlrsvc.Sheela.Server
{
	public class NoMediaLookup : IMediaLookup
	{
		public MediaProperties? FindMediaProperties(MediaDescription mediaKey)
		{
			return null;
		}
	}

	public class MediaCatalog : IClientSession, IMediaLookup
	{
		private readonly AO.IActiveObject _activeObject;

		private readonly Dictionary<MediaDescription, MediaProperties?> _mediaCache;

		private IMediaCatalog _mcatConnection;

		private Ixvera.IFace.Mcat.IServerSession _mcatSession;

		public MediaCatalog(AO.IActiveObject activeObject)
		{
			_activeObject = activeObject;
			_mediaCache = new Dictionary<MediaDescription, MediaProperties?>();
		}

		public MediaProperties? FindMediaProperties(MediaDescription mediaKey)
		{
			Dus.Assert(_activeObject.IsScheduled, "Only allowed on ActiveObject thread");

			if (!_mediaCache.ContainsKey(mediaKey))
			{
				// Millimetres to microns, e.g. 210.0004 mm gives 210000.4, so the query range
				// becomes 210000 to 210001 and tolerates fractional microns.
				var heightInMicrons = new Length(mediaKey.Size.Height, LengthUnit.MM).As(LengthUnit.MM) * 1000;
				var widthInMicrons = new Length(mediaKey.Size.Width, LengthUnit.MM).As(LengthUnit.MM) * 1000;

				var query = new MediaQuery
				{
					ColorName = mediaKey.Color,
					Name = mediaKey.Name,
					CycleLength = mediaKey.CycleLength,
					PunchCount = mediaKey.PunchCount,
					MinWeight = mediaKey.Weight,
					MaxWeight = mediaKey.Weight,
					MinLength = (int)Math.Floor(heightInMicrons),
					MaxLength = (int)Math.Ceiling(heightInMicrons),
					MinWidth = (int)Math.Floor(widthInMicrons),
					MaxWidth = (int)Math.Ceiling(widthInMicrons),
					IsInsert = mediaKey.Insert,
					IsTab = (mediaKey.Tab == MediaTab.OnTab),
					Type = mediaKey.Description
				};

				IMediaIterator it = _mcatSession.OpenCatalog();
				it.SetMediaQuery(query);

				Media media;
				MediaProperties? mediaProperties;
				if (it.GetNextMedia(out media))
				{
					// An RgbValue of -1 is mapped to no colour.
					int? rgb = media.RgbValue == -1 ? (int?)null : media.RgbValue;
					mediaProperties = new MediaProperties(rgb, media.Thickness);
				}
				else
				{
					Dus.Trace2($"Media definition not found: {mediaKey}");
					mediaProperties = null;
				}
				Dus.Trace2("Updated local cache: '" + (!mediaProperties.HasValue ? "null" : $"{mediaProperties}") + $"' for key '{mediaKey}'");
				// Misses are cached as null as well, so a missing media is not queried again until
				// CatalogChanged clears the cache.
				_mediaCache[mediaKey] = mediaProperties;
			}
			return _mediaCache[mediaKey];
		}

		public void Connect(IMediaCatalog connection = null)
		{
			_mcatConnection = connection ?? MediaCatalogConnector.Connect();
			// Registers this object as the client, which is how CatalogChanged and
			// SpecialMediaChanged are reachable from the catalog.
			_mcatSession = _mcatConnection.RegisterClient("sheela", this);
			Dus.Trace2("Connected to media catalog");
		}

		public void Disconnect()
		{
			_mcatSession.Unregister();
			MediaCatalogConnector.Disconnect(_mcatConnection);
			Dus.Trace2("Disconnected from media catalog");
		}

		public void CatalogChanged()
		{
			_activeObject.Schedule(() =>
				{
					Dus.Trace2("Clearing all cached media");
					_mediaCache.Clear();
				}
			);
		}

		public void SpecialMediaChanged(SpecialMediaId identifier)
		{
		}
	}
}
