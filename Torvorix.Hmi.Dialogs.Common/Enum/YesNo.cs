/*
 * Answer choices for preferences; No is first, so it is each enum's default.
 */
namespace Torvorix.Hmi.Dialogs.Common.Enum
{
    public enum YesNo { No, Yes }

    public enum YesNoAsk { No, Yes, Ask }
}
