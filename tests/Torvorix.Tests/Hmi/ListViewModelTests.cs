/*
 * Checks that the front end's list screens load their rows from the server when activated, and
 * that the measurements list reloads after the server stores a new measurement. One row of each
 * kind is seeded straight into the database, and the four view models are resolved and activated.
 * A measurement is then created through the front end's message bridge. Finally the test queries
 * the weighing list by date window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Torvorix.Backend.DataAccess.Model;
using Torvorix.Backend.DataAccess.Model.Logging;
using Torvorix.Backend.Operations.Measurements.Commands;
using Torvorix.Communication.Core.Messages;
using Torvorix.Hmi.Core.Communication;
using Torvorix.Hmi.Dialogs.Cards.ViewModels;
using Torvorix.Hmi.Dialogs.Measurements.ViewModels;
using Torvorix.Hmi.Dialogs.SystemEventLogs.ViewModels;
using Torvorix.Hmi.Dialogs.Vehicles.ViewModels;
using Unity;
using Xunit;

namespace Torvorix.Tests.Hmi
{
    public class ListViewModelTests
    {
        [Fact]
        public async Task ListsLoadFromServerAndReloadWhenDatabaseIsUpdated()
        {
            using (var station = new TestStation().StartServer().StartFrontend())
            {
                using (var context = station.CreateContext())
                {
                    context.Cards.Add(new Card { Code = "CARD-1" });
                    context.Vehicles.Add(new Vehicle());
                    context.SystemEventLogs.Add(new SystemEventLog { EventCode = "STARTED" });
                    context.Measurements.Add(new Measurement { Number = 1, Date1Utc = DateTime.UtcNow });
                    context.SaveChanges();
                }

                var cards = station.Container.Resolve<CardsViewModel>();
                var vehicles = station.Container.Resolve<VehiclesViewModel>();
                var systemEventLogs = station.Container.Resolve<SystemEventLogsViewModel>();
                var measurements = station.Container.Resolve<MeasurementsViewModel>();
                // Activation is what makes each screen load its items, and the screens are
                // activated one after another.
                foreach (IActivate screen in new IActivate[] { cards, vehicles, systemEventLogs, measurements })
                {
                    await screen.ActivateAsync(CancellationToken.None);
                }

                Assert.Equal("CARD-1", Assert.Single(cards.Items).Code);
                Assert.Single(vehicles.Items);
                Assert.Equal("STARTED", Assert.Single(systemEventLogs.Items).EventCode);
                Assert.Equal(1, Assert.Single(measurements.Items).Number);

                await station.Container.Resolve<IFrontendMessageBridge>().SendAsync(new CreateDoubleMeasurementCommand { DeviceId = 1, Measurement = 500, MeasurementDateUtc = DateTime.UtcNow });

                var watch = Stopwatch.StartNew();
                // The reload happens on its own, so the test polls every 50 ms for up to 20
                // seconds until the second measurement appears.
                while (measurements.Items.Count < 2 && watch.Elapsed < TimeSpan.FromSeconds(20))
                {
                    await Task.Delay(50);
                }

                Assert.Equal(2, measurements.Items.Count);

                var bridge = station.Container.Resolve<IFrontendMessageBridge>();
                // Both the seeded and the new measurement are dated now, so a window of five
                // minutes either side holds both, while a window eight to nine days back holds
                // none. The reply is cast to List<Measurement>, which throws if it is any other
                // type.
                var weighings = (List<Measurement>)await bridge.SendAsync(new WeighingListQuery { FromUtc = DateTime.UtcNow.AddMinutes(-5), ToUtc = DateTime.UtcNow.AddMinutes(5) });
                Assert.Equal(2, weighings.Count);
                Assert.Empty((List<Measurement>)await bridge.SendAsync(new WeighingListQuery { FromUtc = DateTime.UtcNow.AddDays(-9), ToUtc = DateTime.UtcNow.AddDays(-8) }));
            }
        }
    }
}
