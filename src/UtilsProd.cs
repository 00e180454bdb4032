using System;

/// <summary>
/// Mode de la borne : production ou développement.
/// </summary>
public static class UtilsProd
{
    private const string cProductionVariable = "KIOSK_PRODUCTION";

    /// <summary>
    /// Vrai quand la variable d'environnement KIOSK_PRODUCTION vaut "1" ou "true" : les médias sont alors rangés à côté
    /// du dossier de l'application et les téléchargements de contenu le signalent au serveur ("?ping=true").
    /// </summary>
    public static bool IsProduction()
    {
        string lValue = Environment.GetEnvironmentVariable(cProductionVariable);
        return lValue == "1" || string.Equals(lValue, "true", StringComparison.OrdinalIgnoreCase);
    }
}
