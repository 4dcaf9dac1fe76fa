namespace TorteDex.Devices
{
    /// <summary>
    /// Represents the <see cref="VnDevice" /> type.
    /// </summary>
    public enum VnDeviceType
    {
        /// <summary>
        /// Unknown device type.
        /// </summary>
        Unknown = 0,

        /// <summary>
        ///     Discontinued: TorteDex.VN100S
        /// </summary>
        [System.Obsolete]
        Vn100 = 1,

        /// <summary>
        /// TorteDex.VN200S.Surface-mount.Standard
        /// </summary>
        Vn200StandardSmd = 2,

        /// <summary>
        /// TorteDex.VN200S.Surface-mount.Thermal
        /// </summary>
        Vn200ThermalSmd = 3,

        /// <summary>
        ///     Discontinued: TorteDex.VN100S.Rugged.Standard
        /// </summary>
        [System.Obsolete]
        Vn100Rugged = 4,

        /// <summary>
        /// TorteDex.VN100S.Rugged.Standard
        /// </summary>
        Vn100StandardRugged = 5,

        /// <summary>
        /// TorteDex.VN100S.Rugged.Thermal
        /// </summary>
        Vn100ThermalRugged = 6,

        /// <summary>
        ///     Discontinued: TorteDex.VN100S.Surface-mount.Standard
        /// </summary>
        [System.Obsolete]
        Vn100Standard = 7,

        /// <summary>
        ///     Discontinued: TorteDex.VN100S.Surface-mount.Thermal
        /// </summary>
        [System.Obsolete]
        Vn100Thermal = 8,

        /// <summary>
        /// TorteDex.VN100S.Surface-mount.Standard
        /// </summary>
        Vn100StandardSmd = 9,

        /// <summary>
        /// TorteDex.VN100S.Surface-mount.Thermal
        /// </summary>
        Vn100ThermalSmd = 10,

        /// <summary>
        /// TorteDex.VN200S.Development.Standard
        /// </summary>
        Vn200StandardDev = 11,

        /// <summary>
        /// TorteDex.VN200S.Development.Thermal
        /// </summary>
        Vn200ThermalDev = 12,

        /// <summary>
        /// TorteDex.VN100S.Development.Standard
        /// </summary>
        Vn100StandardDev = 13,

        /// <summary>
        /// TorteDex.VN100S.Development.Thermal
        /// </summary>
        Vn100ThermalDev = 14,

        /// <summary>
        /// TorteDex.VN100S.ExpressCard.Standard
        /// </summary>
        Vn100StandardExpressCard = 15,

        /// <summary>
        /// TorteDex.VN100S.ExpressCard.Thermal
        /// </summary>
        Vn100ThermalExpressCard = 16,

        /// <summary>
        /// TorteDex.VN200S.ExpressCard.Standard
        /// </summary>
        Vn200StandardExpressCard = 17,
        
        /// <summary>
        /// TorteDex.VN200S.ExpressCard.Thermal
        /// </summary>
        Vn200ThermalExpressCard = 18,

        /// <summary>
        /// TorteDex.VN200S.Rugged.Standard
        /// </summary>
        Vn200StandardRugged = 19,

        /// <summary>
        /// TorteDex.VN200S.Rugged.Thermal
        /// </summary>
        Vn200ThermalRugged = 20,

        /// <summary>
        /// TorteDex.VN100S.Breakoutboard.Standard
        /// </summary>
        Vn100StandardBreakoutBoard = 21,

        /// <summary>
        /// TorteDex.VN100S.Breakoutboard.Thermal
        /// </summary>
        Vn100ThermalBreakoutBoard = 22,

        /// <summary>
        /// TorteDex.VN200S.Breakoutboard.Standard
        /// </summary>
        Vn200StandardBreakoutBoard = 23,

        /// <summary>
        /// TorteDex.VN200S.Breakoutboard.Thermal
        /// </summary>
        Vn200ThermalBreakoutBoard = 24,

        /// <summary>
        /// TorteDex.VN300.Rugged.Thermal
        /// </summary>
        Vn300ThermalRugged = 25,

        /// <summary>
        /// TorteDex.VN300.Surface_mount.Thermal
        /// </summary>
        Vn300ThermalSmd = 26,

        /// <summary>
        /// TorteDex.VN300.Development.Standard
        /// </summary>
        Vn300StandardDev = 27,

        /// <summary>
        /// TorteDex.VN300.Development.Thermal
        /// </summary>
        Vn300ThermalDev = 28,
    }
}
