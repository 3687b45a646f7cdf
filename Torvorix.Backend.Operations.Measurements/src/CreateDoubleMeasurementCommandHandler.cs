/*
 * Creates and saves the first weighing of a double measurement from a
 * CreateDoubleMeasurementCommand. Execute assigns the next measurement number and resolves the
 * operator and any referenced cargo, driver, vehicle and contractor. It finds or creates a
 * semi-trailer by number, then asks TakeCameraSnapshots for photo paths from the device's active
 * cameras. Everything goes into one SaveChanges. Only after that succeeds does the handler fire
 * the OnRoad state-machine event for the device, write the insert and system event logs, and
 * return the new Id. A failing camera is logged and skipped rather than stopping the measurement.
 */
namespace Torvorix.Backend.Operations.Measurements.Commands
{
    using Torvorix.Backend.StateMachine;
    using StateMachine.Payloads;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Torvorix.Communication.Core.Messaging;

    using Torvorix.Backend.DataAccess.Model;
    using Torvorix.Backend.DataAccess.Model.Logging;

    using Torvorix.Communication.Core.Logging;
    using Torvorix.Communication.Core.Registries;

    using Torvorix.Configuration.CompanyInfo;

    using Core;
    using Torvorix.Configuration.Devices;
    using Torvorix.Configuration.Devices.Connection;
    using Torvorix.Devices.Camera.Services;
    using Torvorix.Devices.Camera.Models;
    using Logging;

    public class CreateDoubleMeasurementCommandHandler : CommandHandlerBase<CreateDoubleMeasurementCommand>
    {
        private readonly IDbInsertEventLogger _dbLogger;
        private readonly ISystemEventLogger _eventLogger;
        private readonly IPartnerRegistryReader _partnerRegistryReader;

        private readonly IMeasurementPhotoService _measurementPhotoService;
        private readonly ICameraService _cameraService;

        private readonly ServerDeviceConfigurationManager _deviceConfigurationManager;
        private readonly CompanyInfoConfiguration _companyInfoConfiguration;

        private readonly ILogger _logger;
        private readonly IMeasurementStateMachineRegistry _stateMachineRegistry;

        public CreateDoubleMeasurementCommandHandler(
            IDbInsertEventLogger dbLogger,
            ISystemEventLogger eventLogger,
            IPartnerRegistryReader partnerRegistryReader,
            IMeasurementPhotoService measurementPhotoService,
            ICameraService cameraService,
            ServerDeviceConfigurationManager deviceConfigurationManager,
            CompanyInfoConfigurationManager companyInfoConfigurationManager,
            ILogger logger,
            IMeasurementStateMachineRegistry stateMachineRegistry)
        {
            this._dbLogger = dbLogger;
            this._eventLogger = eventLogger;
            this._partnerRegistryReader = partnerRegistryReader;
            this._measurementPhotoService = measurementPhotoService;
            this._cameraService = cameraService;
            this._deviceConfigurationManager = deviceConfigurationManager;
            // Company settings are loaded once, here; the handler keeps the loaded result rather
            // than the manager.
            this._companyInfoConfiguration = companyInfoConfigurationManager.Load();
            this._logger = logger;
            this._stateMachineRegistry = stateMachineRegistry;
        }

        public override object Execute(IDbContext context, CreateDoubleMeasurementCommand command, string partnerId)
        {
            // Numbers run across all measurements: the highest existing Number plus one, so a
            // highest of 41 gives 42. The Any check guards Max, which has no value to return for
            // an empty table, so the first measurement gets 1.
            long measurementNumber = 1;

            if (context.Measurements.Any())
            {
                measurementNumber = context.Measurements.Max(c => c.Number) + 1;
            }

            // The operator is matched by name between the partner registry's current user and the
            // Users table; with no matching row, Operator is saved as null.
            var currentUser = this._partnerRegistryReader.GetCurrentUser(partnerId);
            User dbUser = context.Users.FirstOrDefault(c => c.Name == currentUser.Name);

            // Each optional id is looked up only when given. An id with no matching row yields
            // null, so the measurement is saved without that link instead of failing.
            Cargo cargo = null;
            if (command.CargoId.HasValue)
            {
                cargo = context.Cargoes.FirstOrDefault(c => c.Id == command.CargoId);
            }

            Driver driver = null;
            if (command.DriverId.HasValue)
            {
                driver = context.Drivers.FirstOrDefault(c => c.Id == command.DriverId);
            }

            Vehicle vehicle = null;
            if (command.VehicleId.HasValue)
            {
                vehicle = context.Vehicles.FirstOrDefault(c => c.Id == command.VehicleId);
            }

            Contractor contractor = null;
            if (command.ContractorId.HasValue)
            {
                contractor = context.Contractors.FirstOrDefault(c => c.Id == command.ContractorId);
            }

            // Semi-trailers are keyed by their number rather than an id. An unknown number creates
            // a new row, which is saved together with the measurement by the single SaveChanges
            // below. A null or empty number leaves the link null.
            SemiTrailer semiTrailer = null;
            if (!string.IsNullOrEmpty(command.SemiTrailerNumber))
            {
                semiTrailer = context.SemiTrailers.FirstOrDefault(c => c.Number == command.SemiTrailerNumber);
                if (semiTrailer == null)
                {
                    semiTrailer = new SemiTrailer()
                                  {
                                      Number = command.SemiTrailerNumber
                                  };
                    context.SemiTrailers.Add(semiTrailer);
                    this._logger.Debug($"Successfully created semi trailer with number: {command.SemiTrailerNumber} during double measurement creating");
                }
            }

            // Photos are taken before saving, using the number computed above and the command's
            // measurement time rather than the current time.
            List<string> takenPhotos = TakeCameraSnapshots(command.DeviceId, measurementNumber, command.MeasurementDateUtc);

            // Only first-pass fields are filled: Date2Utc, Measurement2 and Class stay null, and
            // Tare and NetWeight are zero. The three photo slots take the first three paths in the
            // order returned. ElementAtOrDefault gives null for missing ones, so two photos leave
            // FirstPhoto3RelPath null and a fourth photo gets no slot.
            var measurement = new Measurement()
                              {
                                  Number = measurementNumber,
                                  Type = MeasurementType.Double,
                                  Class = null,
                                  Date1Utc = command.MeasurementDateUtc,
                                  Date2Utc = null,
                                  DeviceId = command.DeviceId,
                                  FirstPhoto1RelPath = takenPhotos.ElementAtOrDefault(0),
                                  FirstPhoto2RelPath = takenPhotos.ElementAtOrDefault(1),
                                  FirstPhoto3RelPath = takenPhotos.ElementAtOrDefault(2),
                                  Measurement1 = command.Measurement,
                                  Measurement2 = null,
                                  DeclaredWeight = command.DeclaredWeight,
                                  Tare = decimal.Zero,
                                  NetWeight = decimal.Zero,
                                  Comment = command.Comment,
                                  IsManual = command.IsManual,
                                  IsCancelled = false,
                                  Operator = dbUser,
                                  Driver = driver,
                                  SemiTrailer = semiTrailer,
                                  Vehicle = vehicle,
                                  Cargo = cargo,
                                  Contractor = contractor
                              };
            context.Measurements.Add(measurement);
            // Saving comes before the event and the logs, which use measurement.Id. If saving
            // throws, no event is fired and nothing is logged, though photos already stored by
            // TakeCameraSnapshots remain.
            context.SaveChanges();

            // The payload names the weight meter the measurement came from, so the event is tied
            // to that device.
            this._stateMachineRegistry.Fire(MeasurementEvent.OnRoad,
                                            new StateMachinePayloadBase()
                                            {
                                                AssignedWeightMeterDeviceId = command.DeviceId
                                            });

            // The insert log records the saved entity under the Measurements set with its new Id.
            // The system event uses the DOUBLE_MEAS_CREATED code with the Id as text.
            this._dbLogger.LogEvent(partnerId, c => c.Measurements, measurement.Id, measurement);
            this._eventLogger.LogEvent(partnerId, "DOUBLE_MEAS_CREATED", measurement.Id.ToString());

            this._logger.Debug($"Successfully created double measurement with ID: {measurement.Id}");

            // The new Id is returned boxed as object, as the base Execute signature requires.
            return measurement.Id;
        }

        /// <summary>
        /// Tries to take a snapshot from every camera which is assigned to the provided device.
        /// </summary>
        /// <param name="deviceId">The id of the device for which the snapshots should be taken.</param>
        /// <param name="measurementNumber">The current measurement number.</param>
        /// <param name="measurementDateUtc">The date, when the measurement has been triggered.</param>
        /// <returns>A list of all local paths of the saved images.</returns>
        private List<string> TakeCameraSnapshots(int deviceId, long measurementNumber, DateTime measurementDateUtc)
        {
            // Load is called on each measurement. Only cameras bound to this weight meter and
            // marked active are used, so a device with none yields an empty list and all photo
            // slots stay null.
            var cameras = this._deviceConfigurationManager.Load().Cameras
                              .Where(c => c.WeightMeterId == deviceId && c.IsActive).ToList();

            var paths = new List<string>();
            foreach (var c in cameras)
            {
                try
                {
                    // A connection configuration of another type gives null here, so the request
                    // then carries a null address and credentials; any exception that follows is
                    // caught below.
                    var config = c.ConnectionConfiguration as HttpConnectionConfiguration;
                    var cameraResponse = this._cameraService.TakeSnapshot(new CameraInfo()
                                                                          {
                                                                              CameraId = c.Id,
                                                                              DeviceId = c.WeightMeterId,
                                                                              CameraAddress = config?.Url,
                                                                              Username = config?.Username,
                                                                              Password = config?.Password,
                                                                          });

                    // A missing response or image skips this camera without an error log.
                    if (cameraResponse?.Image == null)
                    {
                        continue;
                    }

                    // Each photo gets a fresh GUID file name, with the measurement number and date
                    // passed alongside it. A null or empty returned path is not added, so it never
                    // takes a photo slot.
                    var path = this._measurementPhotoService.Store(cameraResponse.Image, Guid.NewGuid() + ".png", measurementNumber, measurementDateUtc);
                    if (!string.IsNullOrEmpty(path))
                        paths.Add(path);
                }
                catch (Exception e)
                {
                    // Any exception for one camera is logged and the loop moves on, so the
                    // measurement still gets the photos of the other cameras.
                    this._logger.Error($"Could not store the photo of camera {c.Id} for measurement {measurementNumber}: {e}");
                }
            }

            return paths;
        }
    }
}
