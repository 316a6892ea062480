namespace Topten.GuiKit
{
    /// <summary>
    /// Mnemonic keys pressed without a modifier, which some controls accept directly.
    /// </summary>
    interface IMnemonicBehaviour
    {
        /// <summary>
        /// Detects possible activation of a plain mnemonic key
        /// </summary>
        /// <returns>True if the control wants temporary show of mnemonics; false otherwise</returns>
        bool DetectPlainMnemonic();

        /// <summary>
        /// Check for activation of the specific plain mnemonic and handles it appropriately
        /// </summary>
        bool AcceptPlainMnemonic();
    }
}
