namespace FenveRex.Extentions.Calculate.Heating
{
    /// <summary>
    /// Design temperatures of the radiator sizing: 70, the reference the type powers are ordered against.
    /// </summary>
    public static class MyLoadTemperature
    {
        public const double Temperature_70 = 70.0;
    }
}
