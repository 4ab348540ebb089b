namespace de.lorvetor.belvatra.modules.position
{
    /// <summary>
    /// interface to be implemented by positioning methods, for creation of different positioning components
    /// </summary>
    public interface IPosComponent
    {
        /// <summary>
        /// start the positioning method
        /// </summary>
        void Start();


        /// <summary>
        /// stop the positioning method
        /// </summary>
        void Stop();


        /// <summary>
        /// set the computer to record mode, i.e. tell it that it should record triggered events NMEA messages received by the GPS device. note that by default it is false. should 
        /// only be set to true when full debugging of a course is necessary, as the positioning method will store a NMEA message for each GPS data received, i.e. (commonly) each second.
        /// </summary>
        /// <param name="recordingOn">true for recording on, false for recording off.</param>
        void SetRecordMode(bool recordingOn);


        /// <summary>
        /// returns the positioning method
        /// </summary>
        /// <returns>PositioningMethod. positioning method</returns>
        PositioningMethod GetPositioningMethod();


        /// <summary>
        /// returns the current position as one position object
        /// </summary>
        /// <returns>current position object</returns>
        GPPosition GetPosition();


        /// <summary>
        /// set the update time, which is the time in milliseconds between to updates of the position fetched, i.e. when next GPS data is read
        /// </summary>
        /// <param name="newUpdateTime">the time in milliseconds to read GPS data, default is 1000</param>
        void SetUpdateTime(int newUpdateTime);


        /// <summary>
        /// return position precision
        /// </summary>
        /// <returns>position precision</returns>
        float GetPrecision();
        

        /// <summary>
        /// returns the status of the positioning method
        /// </summary>
        /// <returns>positioning method status</returns>
        bool IsActive();
    }
}
