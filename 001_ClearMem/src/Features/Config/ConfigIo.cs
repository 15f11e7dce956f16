/*
 * Converts a config of run history and auto-clean exclusions to and from an XML document rooted at
 * ConfigReboot. Read parses a stream into lists of runs and exclusions, silently dropping run
 * entries whose time or byte counts fail to parse, and returns a Config whose history is sorted
 * newest first. Write emits the same element names in the form Read expects: one Run per distinct
 * path, capped at 100, with UTC round-trip timestamps and invariant-culture numbers, followed by
 * every exclusion. Neither method closes the caller's stream, because the reader and writer
 * settings keep the default of leaving underlying input and output open.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ClearMem.Models.Config;

namespace ClearMem.Features.Config
{
    public class ConfigIo : IConfigReader, IConfigWriter
    {
        /// <summary>
        /// Write stamps this on every file whatever the incoming config's FileVersion is, and Read
        /// assumes it when a file has no FileVersion attribute.
        /// </summary>
        internal const string FileVersion = "1.1";

        /// <summary>
        /// Reads an XML config file from  <paramref name="stream"/>
        /// </summary>
        /// <returns>
        /// Config overrides
        /// </returns>
        /// <exception cref="System.IO.FileFormatException">
        /// Reader could not process the file.
        /// </exception>
        public IConfig Read(Stream stream)
        {
            List<Run> runs = new List<Run>();
            List<Exclusion> exclusions = new List<Exclusion>();

            XDocument doc;
            // DTDs are ignored and no resolver is set, so external entities and schemas are not
            // fetched while loading.
            using (XmlReader reader = XmlReader.Create(stream,
                       new XmlReaderSettings {DtdProcessing = DtdProcessing.Ignore, XmlResolver = null}))
            {
                doc = XDocument.Load(reader);
            }
            // Only the exact root name ConfigReboot is accepted; a document with any other top
            // element throws FileFormatException below.
            XElement root = doc.Element("ConfigReboot");

            if (root == null)
            {
                throw new FileFormatException();
            }

            string fileVersion = root.Attribute("FileVersion")?.Value ?? FileVersion;

            XElement runsElement = root.Element("Results");
            // The Results element only gates the loop; the loop itself collects every Run element
            // anywhere in the document, not just those under Results.
            if (runsElement != null)
            {
                foreach (XElement el in doc.Descendants("Run"))
                {
                    string timeString = el?.Attribute("Time")?.Value ?? String.Empty;
                    string path = el?.Element("Path")?.Value ?? String.Empty;
                    string icon = el?.Element("Icon")?.Value ?? String.Empty;
                    string name = el?.Element("Name")?.Value ?? String.Empty;
                    // Missing Before or After count as zero, but a missing or malformed Time makes
                    // the parse below fail, so that whole Run is skipped rather than failing the
                    // read.
                    string beforeString = el?.Element("Before")?.Value ?? "0";
                    string afterString = el?.Element("After")?.Value ?? "0";

                    // The "o" round-trip format matches what Write emits. AssumeUniversal treats a
                    // timestamp without an offset as UTC, and ToUniversalTime then normalizes any
                    // offset, so a time written with +02:00 is stored two hours earlier in UTC.
                    if (DateTime.TryParseExact(timeString, "o",
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.AssumeUniversal, out DateTime time)
                        && long.TryParse(beforeString, out long before)
                        && long.TryParse(afterString, out long after))
                    {
                        runs.Add(new Run
                        {
                            Time = time.ToUniversalTime(),
                            Path = path,
                            Icon = icon,
                            Name = name,
                            Before = before,
                            After = after
                        });
                    }
                }
            }

            XElement exclusionsElement = root.Element("Exclusions");
            if (exclusionsElement != null)
            {
                // Each AutoCleanProcess contributes its Path attribute; elements without one yield
                // null and are skipped.
                foreach (string exclusion in exclusionsElement
                                             .Descendants("AutoCleanProcess")
                                             ?.Select(node => node?.Attribute("Path")?.Value))
                {
                    if (exclusion != null) exclusions.Add(new Exclusion(exclusion));
                }
            }

            // History receives the runs newest first, while exclusions keep document order.
            var config = new ClearMem.Models.Config.Config
            {
                FileVersion = fileVersion,
                History = new History(runs.OrderByDescending(run => run.Time)),
                Exclusions = new System.Collections.ObjectModel.ObservableCollection<Exclusion>(exclusions)
            };
            return config;
        }

        /// <summary>
        /// Writes XML from the <paramref name="config"/>'s properties to <paramref name="stream"/>
        /// </summary>
        /// <param name="config">Anything with an IConfig interface, duck typing</param>
        /// <remarks>
        /// The schema is enforced by <see cref="Write"/>. The consumer only needs to provide
        /// something with read-only properties of the correct type, such as a flat-file ORM 
        /// class specific to this config file.
        /// </remarks>
        public void Write(IConfig config, Stream stream)
        {
            XmlWriter writer
                = XmlWriter.Create(stream,
                                   new XmlWriterSettings {Indent = true});

            using (writer)
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("ConfigReboot");

                writer.WriteAttributeString("FileVersion", FileVersion);

                const int maxRuns = 100; // Prevent slow loading later, this is probably excessive.

                // Collapses runs to one per Path. Time is the latest in the group, while Name,
                // Icon, Before and After come from the group's first run in History.Runs order.
                // For two runs of one path at 09:00 and 10:00 listed in that order, the output has
                // Time 10:00 with the 09:00 run's counts.
                var groupByAppOrderedByDescending =
                    config.History
                          .Runs.GroupBy(run => run.Path)
                          .Select(grp => new
                          {
                              Time = grp.Max(run => run.Time),
                              Name = grp.First().Name,
                              Path = grp.First().Path,
                              Icon = grp.First().Icon,
                              Before = grp.First().Before,
                              After = grp.First().After
                          })
                          .OrderByDescending(run => run.Time)
                          .Select(run => new Run
                          {
                              Time = run.Time,
                              Name = run.Name,
                              Path = run.Path,
                              Icon = run.Icon,
                              Before = run.Before,
                              After = run.After
                          });

                writer.WriteStartElement("Results");
                // Because Take follows the descending sort, it keeps the 100 most recently used
                // paths and leaves older ones out of the saved file.
                foreach (Run run in groupByAppOrderedByDescending.Take(maxRuns))
                {
                    writer.WriteStartElement("Run");
                    // Written as UTC round-trip text so that Read's TryParseExact with "o" accepts
                    // it on the next load.
                    writer.WriteAttributeString("Time", run.Time.ToUniversalTime()
                                                           .ToString("o", CultureInfo.InvariantCulture));
                    writer.WriteElementString("Path", run.Path);
                    writer.WriteElementString("Icon", run.Icon);
                    writer.WriteElementString("Name", run.Name);
                    // Invariant culture keeps the counts as plain digits regardless of the
                    // machine's regional settings.
                    writer.WriteElementString("Before", run.Before.ToString(CultureInfo.InvariantCulture));
                    writer.WriteElementString("After", run.After.ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteStartElement("Exclusions");
                // Every exclusion is written, with no cap or de-duplication.
                foreach (Exclusion p in config.Exclusions)
                {
                    writer.WriteStartElement("AutoCleanProcess");
                    writer.WriteAttributeString("Path", p.ExecutablePath);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndDocument();
                // Pushes any buffered output to the stream before the writer is disposed; the
                // stream itself stays open for the caller.
                writer.Flush();
            }
        }
    }
}
