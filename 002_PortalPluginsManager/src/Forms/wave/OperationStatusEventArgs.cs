/*
 * Event data that carries an operation status code and its text. The parameterless constructor
 * keeps the defaults below, and the two-argument constructor sets both values through the
 * properties.
 */
using System;
namespace PortalPluginsManager.Forms.wave
{
    public class OperationStatusEventArgs : EventArgs
    {
        /// <summary>
        /// An instance built with no arguments reports UnknownError with this fixed text until its
        /// setters run.
        /// </summary>
        private OperationStatusType _value = OperationStatusType.UnknownError;
        private string _text = "Unknown acquisition status";
        public OperationStatusEventArgs()
        {          
        }  
        public OperationStatusEventArgs(OperationStatusType value, string text)
        {
            OperationStatus = value;
            StatusText = text;
        }
        public OperationStatusType OperationStatus
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }
        public string StatusText
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }
    }
}
