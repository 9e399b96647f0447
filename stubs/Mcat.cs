// Stand-in for the controller's media catalogue server (Ixvera.IFace.Mcat): one in-memory catalogue,
// loaded from media-catalog.csv next to the assembly (or the file named by the environment variable
// MCAT_DATA), that clients register with, query, and are told about changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Ixvera.IFace.Mcat
{
    /// <summary>
    /// A connection to the media catalogue server.
    /// </summary>
    public interface IMediaCatalog
    {
        IServerSession RegisterClient(string clientName, IClientSession client);
    }

    /// <summary>
    /// One registered client of the media catalogue.
    /// </summary>
    public interface IServerSession
    {
        IMediaIterator OpenCatalog();

        void Unregister();
    }

    /// <summary>
    /// What the catalogue calls back on a registered client.
    /// </summary>
    public interface IClientSession
    {
        void CatalogChanged();

        void SpecialMediaChanged(SpecialMediaId identifier);
    }

    /// <summary>
    /// The media with a special role in the printer.
    /// </summary>
    public enum SpecialMediaId
    {
    }

    /// <summary>
    /// Walks the catalogue's media that match the query.
    /// </summary>
    public interface IMediaIterator
    {
        /// <summary>
        /// Sets the query and starts again at the first medium.
        /// </summary>
        void SetMediaQuery(MediaQuery query);

        /// <summary>
        /// The next matching medium; false when there is none left.
        /// </summary>
        bool GetNextMedia(out Media media);
    }

    /// <summary>
    /// A medium matches when every field fits: strings equal (null or empty matches any),
    /// numbers and flags equal, weight, length and width within their ranges. Lengths in microns,
    /// weight in g/m².
    /// </summary>
    public class MediaQuery
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string ColorName { get; set; }
        public int CycleLength { get; set; }
        public int PunchCount { get; set; }
        public int MinWeight { get; set; }
        public int MaxWeight { get; set; }
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public int MinWidth { get; set; }
        public int MaxWidth { get; set; }
        public bool IsInsert { get; set; }
        public bool IsTab { get; set; }

        public bool Matches(Media media)
        {
            return MatchesText(Name, media.Name)
                && MatchesText(Type, media.Type)
                && MatchesText(ColorName, media.ColorName)
                && CycleLength == media.CycleLength
                && PunchCount == media.PunchCount
                && IsInsert == media.IsInsert
                && IsTab == media.IsTab
                && MinWeight <= media.Weight && media.Weight <= MaxWeight
                && MinLength <= media.Length && media.Length <= MaxLength
                && MinWidth <= media.Width && media.Width <= MaxWidth;
        }

        private static bool MatchesText(string wanted, string actual)
        {
            return string.IsNullOrEmpty(wanted) || wanted == actual;
        }
    }

    /// <summary>
    /// One catalogue entry. Lengths in microns, weight in g/m², RgbValue -1 for no colour.
    /// </summary>
    public class Media
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string ColorName { get; set; }
        public int RgbValue { get; set; } = -1;
        public int Weight { get; set; }
        public int Width { get; set; }
        public int Length { get; set; }
        public int? Thickness { get; set; }
        public bool IsTab { get; set; }
        public bool IsInsert { get; set; }
        public int CycleLength { get; set; }
        public int PunchCount { get; set; }
    }

    public static class MediaCatalogConnector
    {
        private static readonly Lazy<MediaCatalogServer> Server = new Lazy<MediaCatalogServer>(() => MediaCatalogServer.Load(
            Environment.GetEnvironmentVariable("MCAT_DATA") ?? Path.Combine(AppContext.BaseDirectory, "media-catalog.csv")));

        /// <summary>
        /// The one running catalogue, loaded from its data file on first use.
        /// </summary>
        public static MediaCatalogServer Catalog => Server.Value;

        public static IMediaCatalog Connect()
        {
            return Catalog;
        }

        public static void Disconnect(IMediaCatalog connection)
        {
        }
    }

    /// <summary>
    /// The media catalogue: its media and its registered clients.
    /// </summary>
    public class MediaCatalogServer : IMediaCatalog
    {
        private readonly object _lock = new object();
        private readonly List<Media> _media = new List<Media>();
        private readonly List<MediaCatalogSession> _clients = new List<MediaCatalogSession>();

        internal MediaCatalogServer()
        {
        }

        public IServerSession RegisterClient(string clientName, IClientSession client)
        {
            var session = new MediaCatalogSession(this, client);
            lock (_lock)
            {
                _clients.Add(session);
            }
            return session;
        }

        /// <summary>
        /// Adds a medium and tells every registered client that the catalogue changed.
        /// </summary>
        public void AddMedia(Media media)
        {
            List<MediaCatalogSession> clients;
            lock (_lock)
            {
                _media.Add(media);
                clients = _clients.ToList();
            }
            foreach (MediaCatalogSession session in clients)
            {
                session.Client.CatalogChanged();
            }
        }

        internal List<Media> Snapshot()
        {
            lock (_lock)
            {
                return _media.ToList();
            }
        }

        internal void Unregister(MediaCatalogSession session)
        {
            lock (_lock)
            {
                _clients.Remove(session);
            }
        }

        /// <summary>
        /// Reads a data file: a header line, then one medium a line with the fields
        /// Name;Type;ColorName;RgbValue;Weight;Width;Length;Thickness;IsTab;IsInsert;CycleLength;PunchCount.
        /// RgbValue is decimal or 0x-hex (-1: no colour); an empty Thickness is unknown. Blank lines and
        /// lines starting with '#' are skipped.
        /// </summary>
        internal static MediaCatalogServer Load(string path)
        {
            var catalog = new MediaCatalogServer();
            string[] lines = File.ReadAllLines(path);
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] fields = line.Split(';').Select(f => f.Trim()).ToArray();
                catalog._media.Add(new Media
                {
                    Name = fields[0],
                    Type = fields[1],
                    ColorName = fields[2],
                    RgbValue = ParseRgb(fields[3]),
                    Weight = int.Parse(fields[4], CultureInfo.InvariantCulture),
                    Width = int.Parse(fields[5], CultureInfo.InvariantCulture),
                    Length = int.Parse(fields[6], CultureInfo.InvariantCulture),
                    Thickness = fields[7].Length == 0 ? (int?)null : int.Parse(fields[7], CultureInfo.InvariantCulture),
                    IsTab = bool.Parse(fields[8]),
                    IsInsert = bool.Parse(fields[9]),
                    CycleLength = int.Parse(fields[10], CultureInfo.InvariantCulture),
                    PunchCount = int.Parse(fields[11], CultureInfo.InvariantCulture)
                });
            }
            return catalog;
        }

        private static int ParseRgb(string text)
        {
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return int.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return int.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A client's registration with the catalogue.
    /// </summary>
    public class MediaCatalogSession : IServerSession
    {
        private readonly MediaCatalogServer _catalog;

        internal MediaCatalogSession(MediaCatalogServer catalog, IClientSession client)
        {
            _catalog = catalog;
            Client = client;
        }

        internal IClientSession Client { get; }

        /// <summary>
        /// An iterator over the catalogue as it is now; with no query set it walks every medium.
        /// </summary>
        public IMediaIterator OpenCatalog()
        {
            return new MediaIterator(_catalog.Snapshot());
        }

        public void Unregister()
        {
            _catalog.Unregister(this);
        }
    }

    public class MediaIterator : IMediaIterator
    {
        private readonly List<Media> _media;
        private MediaQuery _query;
        private int _next;

        internal MediaIterator(List<Media> media)
        {
            _media = media;
        }

        public void SetMediaQuery(MediaQuery query)
        {
            _query = query;
            _next = 0;
        }

        public bool GetNextMedia(out Media media)
        {
            while (_next < _media.Count)
            {
                Media candidate = _media[_next++];
                if (_query == null || _query.Matches(candidate))
                {
                    media = candidate;
                    return true;
                }
            }
            media = null;
            return false;
        }
    }
}
