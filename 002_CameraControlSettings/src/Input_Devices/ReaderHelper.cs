/*
 * Each lookup reloads the settings XML from App.settings_file_path, walks the child elements of
 * one section in order, and builds a domain object from the first element whose "id" attribute
 * equals the requested ID. Cameras and rooms are built by handing the whole XElement to their
 * constructors, while kvms, BQ contacts and video mixers are built here by parsing named child
 * elements. Nothing is cached between calls, so every lookup sees whatever was last saved to the
 * file. A missing file is logged as an error and raises FileNotFoundException; an unknown ID
 * raises ApplicationException without an error log entry.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Camera_Control_Common;
using NLog;

namespace Camera_Control.Input_Devices
{
    /// <summary>
    /// Stateless apart from the shared static logger, so the methods can be called in any order and
    /// as often as needed.
    /// </summary>
    static class ReaderHelper {

        // Create logger
        private static readonly NLog.ILogger log = LogManager.GetCurrentClassLogger();

        // Read camera information from the settings file
        internal static Camera ReadCamerasInformation(int cameraId) {
            log.Info("Started reading information for a camera (ID: " + cameraId.ToString() + ").");

            // Read the XML file
            if (File.Exists(App.settings_file_path))
            {
                // The file is loaded on every call, so a caller looking up several items pays for
                // one parse per lookup.
                XDocument doc = XDocument.Load(App.settings_file_path);

                // Find the specified camera
                Camera camera = null;
                // If the root or the cameraSettings section is absent, Element returns null and
                // starting the loop throws NullReferenceException rather than the not-found
                // exception below.
                foreach (XElement xeCamera in doc.Element("cameracontrolsettings").Element("cameraSettings").Elements())
                {
                    // Every element's id is parsed as it is visited, so a non-numeric id on an
                    // earlier element throws FormatException before a later match can be reached.
                    if (int.Parse(xeCamera.Attribute("id").Value) == cameraId)
                    {
                        camera = new Camera(xeCamera);
                        // Stops at the first match: with elements whose ids are 3, 7 and 7 and
                        // cameraId 7, the first 7 is used and the later one is never read.
                        break;
                    }
                }

                // Null here only when no element matched, which turns an unknown ID into an
                // exception instead of a null return.
                if (camera == null)
                {
                    throw new ApplicationException($"Camera with ID {cameraId} not found");
                }
                log.Info("Finished reading information for a camera (ID: " + cameraId.ToString() + ").");

                return camera;
            }
            else
            {
                // The error is logged before throwing so the expected path appears in the log even
                // if a caller catches the exception.
                log.Error("Settings file not found while trying to read camera information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }
            
        }

        // Read room information from the settings file
        internal static Room ReadRoomsInformation(int roomId)
        {
            log.Info("Started reading information for a room (ID: " + roomId.ToString() + ").");

            // Read the XML file
            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);

                // Find the specified room
                Room room = null;
                // Same walk as for cameras but over roomSettings; the first element with a
                // matching id wins.
                foreach (XElement xeRoom in doc.Element("cameracontrolsettings").Element("roomSettings").Elements())
                {
                    if (int.Parse(xeRoom.Attribute("id").Value) == roomId)
                    {
                        // The Room constructor receives the raw element, so which child elements
                        // it needs is decided there, not here.
                        room = new Room(xeRoom);
                        break;
                    }
                }

                if (room == null)
                {
                    throw new ApplicationException($"Room with ID {roomId} not found");
                }
                log.Info("Finished reading information for a room (ID: " + roomId.ToString() + ").");

                return room;
            }
            else
            {
                log.Error("Settings file not found while trying to read room information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

        }

        // Read kvm information from the settings file
        internal static Kvm ReadKvmsInformation(int kvmId)
        {
            log.Info("Started reading information for a kvm (ID: " + kvmId.ToString() + ").");

            // Read the XML file
            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);

                // Find the specified kvm
                Kvm kvm = null;
                foreach (XElement xeKvm in doc.Element("cameracontrolsettings").Element("kvmSettings").Elements())
                {
                    if (int.Parse(xeKvm.Attribute("id").Value) == kvmId)
                    {
                        // KVMNumber is parsed as long and both port counts as int; a missing child
                        // element makes .Value throw NullReferenceException, and a non-numeric
                        // value throws FormatException, so the item is only built when all seven
                        // values are present and well formed.
                        kvm = new Kvm(int.Parse(xeKvm.Attribute("id").Value), long.Parse(xeKvm.Element("KVMNumber").Value),
                            xeKvm.Element("KVMName").Value, xeKvm.Element("KVMDescription").Value,
                            xeKvm.Element("KVMIPAddress").Value, int.Parse(xeKvm.Element("KVMPortsIn").Value), int.Parse(xeKvm.Element("KVMPortsOut").Value));
                        break;
                    }
                }

                if (kvm == null)
                {
                    throw new ApplicationException($"Kvm with ID {kvmId} not found");
                }
                log.Info("Finished reading information for a kvm (ID: " + kvmId.ToString() + ").");

                return kvm;
            }
            else
            {
                log.Error("Settings file not found while trying to read kvm information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

        }

        // Read BQ Contact information from the settings file
        internal static BQContact ReadBQContactsInformation(int BQContactId)
        {
            log.Info("Started reading information for a BQ Contact (ID: " + BQContactId.ToString() + ").");

            // Read the XML file
            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);

                // Find the specified BQ Contact
                BQContact BQContact = null;
                // The section name uses the mixed-case "BQContactSettings", unlike the lower-case
                // first letter of the other sections, and it must match the file exactly.
                foreach (XElement xeBQContact in doc.Element("cameracontrolsettings").Element("BQContactSettings").Elements())
                {
                    if (int.Parse(xeBQContact.Attribute("id").Value) == BQContactId)
                    {
                        // Built from the id attribute plus four child elements; only
                        // BQContactNumber is parsed as a number, the name, description and IP
                        // address are kept as raw strings.
                        BQContact = new BQContact(int.Parse(xeBQContact.Attribute("id").Value), long.Parse(xeBQContact.Element("BQContactNumber").Value),
                            xeBQContact.Element("BQContactName").Value, xeBQContact.Element("BQContactDescription").Value,
                            xeBQContact.Element("BQContactIPAddress").Value);
                        break;
                    }
                }

                if (BQContact == null)
                {
                    throw new ApplicationException($"BQ Contact with ID {BQContactId} not found");
                }
                log.Info("Finished reading information for a BQ Contact (ID: " + BQContactId.ToString() + ").");

                return BQContact;
            }
            else
            {
                log.Error("Settings file not found while trying to read BQ Contact information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

        }

        // Read video mixer information from the settings file
        internal static VideoMixer ReadVideoMixersInformation(int videoMixerId)
        {
            log.Info("Started reading information for a video mixer (ID: " + videoMixerId.ToString() + ").");

            // Read the XML file
            if (File.Exists(App.settings_file_path))
            {
                XDocument doc = XDocument.Load(App.settings_file_path);

                // Find the specified video mixer
                VideoMixer videoMixer = null;
                // Video mixers are read from videoMixerSettings with the same first-match rule as
                // the other lookups.
                foreach (XElement xeVideoMixer in doc.Element("cameracontrolsettings").Element("videoMixerSettings").Elements())
                {
                    if (int.Parse(xeVideoMixer.Attribute("id").Value) == videoMixerId)
                    {
                        // VideoMixerNumber is parsed as long and VideoMixerPort as int, so a port
                        // value such as 65535 fits but any non-numeric text throws
                        // FormatException.
                        videoMixer = new VideoMixer(int.Parse(xeVideoMixer.Attribute("id").Value), long.Parse(xeVideoMixer.Element("VideoMixerNumber").Value),
                            xeVideoMixer.Element("VideoMixerName").Value, xeVideoMixer.Element("VideoMixerDescription").Value,
                            xeVideoMixer.Element("VideoMixerIPAddress").Value, int.Parse(xeVideoMixer.Element("VideoMixerPort").Value));
                        break;
                    }
                }

                // An ID that is absent from videoMixerSettings ends here with
                // ApplicationException; callers need to catch it to tell an unknown ID apart from
                // a missing file.
                if (videoMixer == null)
                {
                    throw new ApplicationException($"Video mixer with ID {videoMixerId} not found");
                }
                log.Info("Finished reading information for a video mixer (ID: " + videoMixerId.ToString() + ").");

                return videoMixer;
            }
            else
            {
                log.Error("Settings file not found while trying to read video mixers information. It should be placed or created in: " + App.settings_file_path);
                throw new FileNotFoundException("Settings file not found. It should be placed or created in: " + App.settings_file_path);
            }

        }

    }
}
