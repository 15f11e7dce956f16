/*
 * Persists a history of runs as XML. Read loads a stream into an XDocument, turns each matching
 * element into a Run when its time and both counts parse, and returns a Config whose History is
 * ordered newest first. Write does the reverse through an XmlWriter: it collapses runs that share
 * a path into one entry, keeps the 100 newest, and writes them under a root element that carries a
 * version attribute. Both methods use the same element names, attribute names and time format, so
 * a file written by Write reads back through Read, and a change on one side must be mirrored on
 * the other.
 */
namespace ClearMem.Features.Config
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using ClearMem.Models.Config;

    /// <summary>
    ///     Implements a XML config reader and writer.
    /// </summary>
    internal class XmlConfigReaderWriter : IConfigReader, IConfigWriter
    {
        internal const string CurrentFileVersion = "1.0";

        public IConfig Read(Stream stream)
        {
            // Holds only entries that pass all three parse checks below; rejected entries are
            // dropped silently instead of failing the load.
            var runs = new List<Run>();

            // XDocument.Load reads the whole stream into memory and throws XmlException on
            // malformed XML, so a corrupt file aborts Read with no partial result.
            XDocument document = XDocument.Load(stream);
            
            // Descendants matches run elements at any depth, not only under the container element
            // that Write emits.
            foreach (var element in document.Descendants(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(1386)))
            {
                // A missing attribute or child element becomes an empty string; for the time, an
                // empty string then fails TryParseExact below and the entry is skipped.
                var timeString = element?.Attribute(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8435))?.Value ?? string.Empty;
                var path = element?.Element(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8444))?.Value ?? string.Empty;
                var icon = element?.Element(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8453))?.Value ?? string.Empty;
                var name = element?.Element(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8462))?.Value ?? string.Empty;

                // A missing count element falls back to a looked-up default string, and the entry
                // survives only if that default parses as a long.
                var before = element?.Element(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8471))?.Value ?? c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(2269);
                var after = element?.Element(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8484))?.Value ?? c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(2269);

                // The time must match the shared format exactly in the invariant culture;
                // AssumeUniversal treats a value with no zone as UTC, and the local-kind result is
                // turned back into UTC by ToUniversalTime below.
                if (DateTime.TryParseExact(timeString, c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8495), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out DateTime time))
                {
                    // Both counts must parse as long; for example, a before of "1024" with an
                    // after of "abc" drops the whole entry.
                    if (long.TryParse(before, out long beforeValue))
                    {
                        if (long.TryParse(after, out long afterValue))
                        {
                            runs.Add(new Run
                            {
                                Time = time.ToUniversalTime(),
                                Path = path,
                                Icon = icon,
                                Name = name,
                                Before = beforeValue,
                                After = afterValue,
                            });
                        }
                    }
                }
            }

            // Runs are sorted newest first by their UTC time. FileVersion is set from the lookup,
            // so any version attribute in the file is not consulted.
            var config = new Config
            {
                FileVersion = c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8406),
                History = new History(runs.OrderByDescending(x => x.Time)),
            };
            
            return config;
        }

        public void Write(IConfig config, Stream stream)
        {
            // With default settings the underlying stream is left open for the caller after the
            // using block disposes the writer; Indent only changes layout.
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartDocument();

                // The root element and its version attribute are written here; Read does not check
                // either of them.
                writer.WriteStartElement(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(144));
                writer.WriteAttributeString(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(3379), c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8406));

                // Groups runs by Path so each path appears once. Time is the latest in the group,
                // while Name, Icon, Before and After come from the group's first run in
                // History.Runs order. For example, runs for one path at 09:00 (before 500) and
                // then 11:00 (before 800) become one entry at 11:00 with before 500. The query is
                // lazy and runs during the foreach.
                var runs = config
                    .History
                    .Runs
                    .GroupBy(x => x.Path)
                    .Select(x => new
                    {
                        Name = x.First().Name,
                        Path = x.First().Path,
                        Icon = x.First().Icon,
                        Time = x.Max(y => y.Time),
                        Before = x.First().Before,
                        After = x.First().After,
                    })
                    .OrderByDescending(x => x.Time)
                    .Select(x => new Run
                    {
                        Time = x.Time,
                        Name = x.Name,
                        Path = x.Path,
                        Icon = x.Icon,
                        Before = x.Before,
                        After = x.After,
                    });

                writer.WriteStartElement(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8420));
                // Only the 100 newest entries after ordering are written, so older history is lost
                // on each save; for example, 150 distinct paths produce 100 entries.
                foreach (var run in runs.Take(100))
                {
                    writer.WriteStartElement(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(1386));
                    // The time is converted to UTC and written in the same invariant format that
                    // Read parses exactly.
                    writer.WriteAttributeString(
                        c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8435),
                        run.Time.ToUniversalTime().ToString(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8495), CultureInfo.InvariantCulture));

                    writer.WriteElementString(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8444), run.Path);
                    writer.WriteElementString(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8453), run.Icon);
                    writer.WriteElementString(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8462), run.Name);

                    // The invariant culture keeps the digits plain so that long.TryParse in Read
                    // can parse them back.
                    writer.WriteElementString(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8471), run.Before.ToString(CultureInfo.InvariantCulture));
                    writer.WriteElementString(c1dd7bfe62922ae6e8a0a26e0cbd2c468.c485708cfa98d8477737eb32e00b52e66(8484), run.After.ToString(CultureInfo.InvariantCulture));

                    writer.WriteEndElement();
                }

                // This closes the container, and the next call closes the root; the end calls must
                // mirror the order of the start calls.
                writer.WriteEndElement();

                writer.WriteEndElement();

                writer.WriteEndDocument();

                // Pushes any buffered output to the stream before the writer is disposed.
                writer.Flush();
            }
        }
    }
}
