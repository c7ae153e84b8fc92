/// <summary>
/// Gives each sensor consumer kind a fixed zero-based index. No member sets a value, so each takes
/// the previous value plus one, and NUM_ALL_SENSOR_CONSUMERS comes out as the count of the members
/// before it, here 20. A new index has to go before it to keep that count right.
/// </summary>
internal enum mhSensorConsumerIndex_e
{
    ACCEL_IDX,                      ///< 0
    GYRO_IDX,                       ///< 1
    MAG_IDX,                        ///< 2
    LIN_ACCEL_IDX,                  ///< 3
    GRAVITY_IDX,                    ///< 4
    UNCAL_GYRO_IDX,                 ///< 5
    UNCAL_MAG_IDX,                  ///< 6
    ROT_VECTOR_IDX,                 ///< 7
    GAME_ROT_VECTOR_IDX,            ///< 8
    ACTIVITY_CLASSIFIER_IDX,        ///< 9

    RAW_ACCEL_IDX,                  ///< 10
    RAW_GYRO_IDX,                   ///< 11
    RAW_MAG_IDX,                    ///< 12

    SRA_IDX,                        ///< 13
    PRESSURE_IDX,                   ///< 14
    OPERATIONMODE_IDX,              ///< 15
    LRPD_IDX,                       ///< 16
    RAW_SRA_IDX,                    ///< 17
    PROX_IDX,                       ///< 18
    AMBIENT_LIGHT_IDX,              ///< 19
    NUM_ALL_SENSOR_CONSUMERS        ///< must be the 1 + last index value
};
