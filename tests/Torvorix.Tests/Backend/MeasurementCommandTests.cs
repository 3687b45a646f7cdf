/*
 * Sends the server's measurement commands through a test station and reads back what they stored.
 * The constructor sets up three cameras, starts the server and starts state machines for devices 1
 * and 2. Their callbacks append the assigned weight meter id to _onRoadScales, so a test can see
 * which machine a command reached. Each test seeds rows through a fresh context, sends one or more
 * commands with _station.Send, then loads the stored Measurement with its navigations through
 * Load. xUnit builds a new instance for each test, so every test gets its own station and camera
 * stub, and Dispose releases both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Torvorix.Backend.DataAccess.Model;
using Torvorix.Backend.Operations.Measurements.Commands;
using Torvorix.Backend.StateMachine;
using Torvorix.Configuration.Devices;
using Torvorix.Configuration.Devices.Connection;
using Torvorix.Stubs.IpCamera;
using Unity;
using Xunit;

namespace Torvorix.Tests.Backend
{
    public class MeasurementCommandTests : IDisposable
    {
        /// <summary>
        /// Serves HTTP snapshots and counts them; cameras 1 and 2 point at it with the same
        /// credentials it was built with.
        /// </summary>
        private readonly IpCameraStub _camera = new IpCameraStub("admin", "secret");
        private readonly TestStation _station = new TestStation();
        private readonly List<int> _onRoadScales = new List<int>();

        public MeasurementCommandTests()
        {
            // Camera 1 is the only active camera with HTTP settings. Camera 2 shares weight meter
            // 1 but is inactive, and camera 3 on weight meter 2 is active but has no connection.
            // This lets a test tell which camera, if any, took a device's photo.
            _station.WithServerDevices(new ServerDeviceConfiguration
            {
                Cameras =
                {
                    new CameraConfiguration { Id = 1, WeightMeterId = 1, IsActive = true, ConnectionConfiguration = new HttpConnectionConfiguration { Url = _camera.Url, Username = "admin", Password = "secret" } },
                    new CameraConfiguration { Id = 2, WeightMeterId = 1, IsActive = false, ConnectionConfiguration = new HttpConnectionConfiguration { Url = _camera.Url, Username = "admin", Password = "secret" } },
                    new CameraConfiguration { Id = 3, WeightMeterId = 2, IsActive = true },
                }
            }).StartServer();
            // The callback's second argument carries AssignedWeightMeterDeviceId. No machine is
            // started for device 3, so commands for it add nothing to _onRoadScales.
            _station.ServerContainer.Resolve<MeasurementStateMachineRegistry>().Start(1, (e, payload) => _onRoadScales.Add(payload.AssignedWeightMeterDeviceId));
            _station.ServerContainer.Resolve<MeasurementStateMachineRegistry>().Start(2, (e, payload) => _onRoadScales.Add(payload.AssignedWeightMeterDeviceId));
        }

        public void Dispose()
        {
            _station.Dispose();
            _camera.Dispose();
        }

        /// <summary>
        /// Send returns the new id boxed as object, and the cast unboxes it, which only works when
        /// the boxed value is a long. The Includes are needed because the context is disposed
        /// before the assertions read Operator, Cargo, SemiTrailer and Card.
        /// </summary>
        private Measurement Load(object id)
        {
            using (var context = _station.CreateContext())
            {
                return context.Measurements.Include(m => m.Operator).Include(m => m.Cargo).Include(m => m.SemiTrailer).Include(m => m.Card)
                    .Single(m => m.Id == (long)id);
            }
        }

        [Fact]
        public void DoubleMeasurementIsStoredWithPhotoOperatorAndLogs()
        {
            // The test relies on the first stored cargo getting id 1 for CargoId = 1, and it
            // expects the measurement's operator to be this only user.
            using (var context = _station.CreateContext())
            {
                context.Users.Add(new User { Name = "operator" });
                context.Cargoes.Add(new Cargo { Name = "Gravel" });
                context.SaveChanges();
            }

            var id = _station.Send(new CreateDoubleMeasurementCommand { DeviceId = 1, CargoId = 1, SemiTrailerNumber = "WX 1234", Measurement = 15200, MeasurementDateUtc = DateTime.UtcNow });

            var measurement = Load(id);
            Assert.Equal(1, measurement.Number);
            Assert.Equal(MeasurementType.Double, measurement.Type);
            Assert.Equal(15200, measurement.Measurement1);
            Assert.Equal("operator", measurement.Operator.Name);
            Assert.Equal("Gravel", measurement.Cargo.Name);
            Assert.Equal("WX 1234", measurement.SemiTrailer.Number);
            // For device 1 only camera 1 is active with HTTP settings, so exactly one snapshot is
            // taken and only the first photo path is filled. The file lies under the Photos
            // directory of the server folder.
            Assert.True(File.Exists(Path.Combine(_station.ServerFolder, "Photos", measurement.FirstPhoto1RelPath)));
            Assert.Null(measurement.FirstPhoto2RelPath);
            Assert.Equal(1, _camera.SnapshotCount);
            Assert.Equal(new[] { 1 }, _onRoadScales);
            using (var context = _station.CreateContext())
            {
                // Creating the measurement writes exactly one insert log, for the Measurements
                // table, and one system event that names the operator.
                Assert.Equal("Measurements", context.DbInsertEventLogs.Single().TableName);
                var systemEvent = context.SystemEventLogs.Single();
                Assert.Equal("DOUBLE_MEAS_CREATED", systemEvent.EventCode);
                Assert.Equal("operator", systemEvent.UserName);
            }
        }

        [Fact]
        public void QrCodeMeasurementIsStoredWithoutPhotoFromCameraWithoutHttpSettings()
        {
            // Device 2 leads to camera 3, which has no HTTP settings, so nothing is photographed.
            // No user exists, so the operator stays null.
            var id = _station.Send(new CreateDoubleMeasurementWithQrCodeCommand { DeviceId = 2, QrCode = "QR-77", Measurement = 9000, MeasurementDateUtc = DateTime.UtcNow });

            var measurement = Load(id);
            Assert.Equal("QR-77", measurement.QRCode);
            Assert.Null(measurement.FirstPhoto1RelPath);
            Assert.Null(measurement.Operator);
            Assert.Equal(new[] { 2 }, _onRoadScales);
            using (var context = _station.CreateContext())
            {
                Assert.Equal("DOUBLE_QR_MEAS_CREATED", context.SystemEventLogs.Single().EventCode);
            }
        }

        [Fact]
        public void CardStartsThenCompletesItsMeasurementAndUnknownCardStoresNothing()
        {
            using (var context = _station.CreateContext())
            {
                context.Cards.Add(new Card { Code = "CARD-1" });
                context.SaveChanges();
            }

            // An unknown card code gives a null id and stores no row at all.
            Assert.Null(_station.Send(new CreateOrCompleteMeasurementWithCardCommand { DeviceId = 1, CardCode = "NO-SUCH", WeightValue = 100 }));
            using (var context = _station.CreateContext())
            {
                Assert.False(context.Measurements.Any());
            }

            // The first weight for a known card opens a measurement with only the first weighing
            // and a photo.
            var id = _station.Send(new CreateOrCompleteMeasurementWithCardCommand { DeviceId = 1, CardCode = "CARD-1", WeightValue = 18000 });
            var started = Load(id);
            Assert.Equal("CARD-1", started.Card.Code);
            Assert.Null(started.Measurement2);
            Assert.NotNull(started.FirstPhoto1RelPath);
            Assert.Equal(new[] { 1 }, _onRoadScales);

            // The second weight for the same card completes the same row instead of adding one.
            // With 18000 - 7000 the NetWeight is 11000, and Tare takes the second weight, 7000.
            Assert.Equal(id, _station.Send(new CreateOrCompleteMeasurementWithCardCommand { DeviceId = 1, CardCode = "CARD-1", WeightValue = 7000 }));
            var completed = Load(id);
            Assert.Equal(7000, completed.Measurement2);
            Assert.NotNull(completed.Date2Utc);
            Assert.Equal(7000, completed.Tare);
            Assert.Equal(11000, completed.NetWeight);
        }

        [Fact]
        public void NumberFollowsHighestUnknownIdsStayEmptyAndKnownSemiTrailerIsReused()
        {
            using (var context = _station.CreateContext())
            {
                // A seeded measurement numbered 41 makes the next number 42, one above the
                // highest.
                context.Measurements.Add(new Measurement { Number = 41, Date1Utc = DateTime.UtcNow });
                context.SemiTrailers.Add(new SemiTrailer { Number = "KR 555" });
                context.SaveChanges();
            }

            // Ids 99 match no stored rows. Device 3 has no camera on its weight meter and no
            // started state machine.
            var id = _station.Send(new CreateDoubleMeasurementCommand { DeviceId = 3, CargoId = 99, DriverId = 99, VehicleId = 99, ContractorId = 99, SemiTrailerNumber = "KR 555", MeasurementDateUtc = DateTime.UtcNow });

            var measurement = Load(id);
            Assert.Equal(42, measurement.Number);
            Assert.Null(measurement.Cargo);
            Assert.Equal("KR 555", measurement.SemiTrailer.Number);
            using (var context = _station.CreateContext())
            {
                // The trailer number matched the stored one, so no second SemiTrailer row was
                // added.
                Assert.Equal(1, context.SemiTrailers.Count());
                // The coalescing select gives null only when Driver, Vehicle and Contractor are
                // all null.
                Assert.Null(context.Measurements.Include(m => m.Driver).Include(m => m.Vehicle).Include(m => m.Contractor)
                    .Where(m => m.Id == (long)id).Select(m => (object)m.Driver ?? (object)m.Vehicle ?? m.Contractor).Single());
            }
        }
    }
}
