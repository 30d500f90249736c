/*
 * Wraps the message queue of the native SavedGames library. Callers check HasMessage, read the
 * front message with GetFirstMessage, then drop it with RemoveFirstMessage, because reading and
 * removing are separate native calls. PluginMessage mirrors the native message struct, and its
 * Text property turns the data pointer into a string only for log messages.
 */
using System;
using System.Runtime.InteropServices;

namespace Sony.PS4.SavedGame
{
    public class Messages
    {
        [DllImport("SavedGames", EntryPoint = "PrxSavedGamesHasMessage")]
        private static extern bool PrxSavedGamesHasMessage();

        [DllImport("SavedGames", EntryPoint = "PrxSavedGamesGetFirstMessage")]
        private static extern bool PrxSavedGamesGetFirstMessage(out PluginMessage msg);

        [DllImport("SavedGames", EntryPoint = "PrxSavedGamesRemoveFirstMessage")]
        private static extern bool PrxSavedGamesRemoveFirstMessage();

        public enum MessageType
        {
            kSavedGame_NotSet,
            kSavedGame_Log,
            kSavedGame_LogWarning,
            kSavedGame_LogError,
            kSavedGame_GameSaved,
            kSavedGame_GameLoaded,
            kSavedGame_GameDeleted,
            kSavedGame_Canceled,
            kSavedGame_SaveNoSpace,
            kSavedGame_SaveNotMounted,
            kSavedGame_SaveGenericError,
            kSavedGame_LoadCorrupted,
            kSavedGame_LoadNoData,
        }

        /// <summary>
        /// With sequential layout and Pack = 1, the fields are laid out in this order with no
        /// padding, so their order and types must match the native struct exactly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PluginMessage
        {
            public MessageType type;

            public int dataSize;
            public IntPtr data;

            public string Text
            {
                get
                {
                    switch (this.type)
                    {
                        case MessageType.kSavedGame_Log:
                        case MessageType.kSavedGame_LogWarning:
                        case MessageType.kSavedGame_LogError:
                        // Reads a null-terminated ANSI string from data; dataSize is not used
                        // here.
                        return Marshal.PtrToStringAnsi(this.data);
                    }
                    return "no text";
                }
            }
        }

        public delegate void EventHandler(PluginMessage msg);

        public static bool HasMessage()
        {
            return PrxSavedGamesHasMessage();
        }
        /// <summary>
        /// The native result is dropped, so a failed removal is not reported.
        /// </summary>
        public static void RemoveFirstMessage()
        {
            PrxSavedGamesRemoveFirstMessage();
        }
        /// <summary>
        /// The native Boolean result is dropped, so callers should check HasMessage first to be
        /// sure msg was filled.
        /// </summary>
        public static void GetFirstMessage(out PluginMessage msg)
        {
            PrxSavedGamesGetFirstMessage(out msg);
        }
    }
}
