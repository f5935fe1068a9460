namespace CuttingDesigner
{
    /// <summary>
    /// Enumeracja statusu wyrebu drzewosatnow w Subareas
    /// </summary>
    public enum SubareaCuttingStatus { NieRebny, Bliskorebny, BliskorebnyStarszaKlasaWieku, Rebny, Przeszlorebny }
}
