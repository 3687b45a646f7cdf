/*
 * Handles a card read at a scale: the card's first weighing opens a double measurement, and its
 * next weighing completes it. Opening goes through CreateDoubleMeasurementCommandHandler on the
 * same context, after which the card is attached to the new record. Completing fills in the second
 * reading, date, tare and net weight, then logs a system event.
 */
namespace Torvorix.Backend.Operations.Measurements.Commands
{
    using System;
    using System.Linq;

    using Torvorix.Backend.DataAccess.Model;

    using Torvorix.Communication.Core.Logging;

    using Core;
    using Logging;

    /// <summary>
    /// Completes the open double measurement of the card, or starts one for it as
    /// CreateDoubleMeasurementCommandHandler does.
    /// </summary>
    public class CreateOrCompleteMeasurementWithCardCommandHandler : CommandHandlerBase<CreateOrCompleteMeasurementWithCardCommand>
    {
        private readonly CreateDoubleMeasurementCommandHandler _createHandler;
        private readonly ISystemEventLogger _eventLogger;
        private readonly ILogger _logger;

        public CreateOrCompleteMeasurementWithCardCommandHandler(
            CreateDoubleMeasurementCommandHandler createHandler,
            ISystemEventLogger eventLogger,
            ILogger logger)
        {
            this._createHandler = createHandler;
            this._eventLogger = eventLogger;
            this._logger = logger;
        }

        /// <summary>
        /// Returns the measurement's database id, or null for an unknown card.
        /// </summary>
        public override object Execute(IDbContext context, CreateOrCompleteMeasurementWithCardCommand command, string partnerId)
        {
            // An unknown card code ends the handler with a null result and no database change.
            var card = context.Cards.FirstOrDefault(c => c.Code == command.CardCode);
            if (card == null)
            {
                this._logger.Debug($"No card with code: {command.CardCode}");
                return null;
            }

            // An open measurement is a non-cancelled double measurement of this card that has no
            // second reading yet.
            var measurement = context.Measurements.FirstOrDefault(c => c.Card.Id == card.Id && c.Type == MeasurementType.Double
                                                                       && c.Measurement2 == null && !c.IsCancelled);
            if (measurement == null)
            {
                // The cast requires the create handler to return the new measurement's id as a
                // boxed long; any other result throws here.
                var id = (long)this._createHandler.Execute(context, new CreateDoubleMeasurementCommand()
                                                                    {
                                                                        DeviceId = command.DeviceId,
                                                                        Measurement = command.WeightValue,
                                                                        MeasurementDateUtc = DateTime.UtcNow
                                                                    }, partnerId);
                // The record is fetched again by id so the card can be set on it, and a second
                // SaveChanges stores that link.
                context.Measurements.First(c => c.Id == id).Card = card;
                context.SaveChanges();
                return id;
            }

            measurement.Measurement2 = command.WeightValue;
            measurement.Date2Utc = DateTime.UtcNow;
            // Tare is the lower reading and net weight the absolute difference, so the order of
            // the readings does not matter: first 12000 and second 30000 give tare 12000 and net
            // 18000.
            measurement.Tare = Math.Min(measurement.Measurement1, command.WeightValue);
            measurement.NetWeight = Math.Abs(measurement.Measurement1 - command.WeightValue);
            context.SaveChanges();

            this._eventLogger.LogEvent(partnerId, "CARD_MEAS_COMPLETED", measurement.Id.ToString());
            this._logger.Debug($"Successfully completed measurement with ID: {measurement.Id}");

            return measurement.Id;
        }
    }
}
