using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Module optionnel de l'application, activé par la configuration.
/// </summary>
public interface IModule
{
    IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr");

    void Activate();

    void Deactivate();

    /// <summary>
    /// Return true if the mode is managed.
    /// </summary>
    bool SetMode(int pMode);

    /// <summary>
    /// Update every frame.
    /// </summary>
    void UpdateModule();

    /// <summary>
    /// Update the language on this module.
    /// </summary>
    void UpdateLanguage();
}
