namespace VCOMBiometrics
{
    /// <summary>
    /// Values count up from zero in declaration order, so inserting a member shifts every later
    /// code.
    /// </summary>
    public enum VCOM_BIO_ERROR_CODES
    {
        BIO_OK,
        BIO_ERR_NOT_INITIALIZED,
        BIO_ERR_SENSOR_DOES_NOT_SUPPORT_ID,
        BIO_ERR_NO_DBS_FOUND,
        BIO_ERR_CREATE_DB_FAILED,
        BIO_ERR_DB_EXISTS,
        BIO_ERR_USER_FINGER_RECORD_EXISTS,
        BIO_ERR_ENROLL_ERROR,
        BIO_ERR_ENROLL_USER_FINGER_FULL,
        BIO_ERR_ENROLL_CANCELED,
        BIO_ERR_ENROLL_DUPLICATE,
        BIO_ERR_SET_DB_FAILED,
        BIO_ERR_CANNOT_SELECT_DB,
        BIO_ERR_DB_TOO_LARGE
    };

    public enum VCOM_BIO_STATUS_TYPE
    {
        /// <summary>
        /// Other members describe which kind of image the callback carries.
        /// </summary>
        STATUS_ERROR, //error occurred in bio
        STATUS_PD_IMAGE,
        STATUS_COMPOSITE_IMAGE
    }
    ;

    public enum VCOM_BIO_ENROLL_VERIFY_CODES
    {
        /// <summary>
        /// Only this member signals success; any reordering changes its zero value.
        /// </summary>
        BIO_ENV_OK, //enrollments same finger & can verify from 0
        BIO_ENV_ERR_DIFF_FINGER, //enrollments different fingers 
        BIO_ENV_ERR_VERIFY, //enrollments same finger but can't verify from the first template
        BIO_ENV_ERR
    }
    ;
}
