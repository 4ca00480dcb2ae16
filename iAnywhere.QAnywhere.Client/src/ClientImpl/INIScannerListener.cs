namespace iAnywhere.QAnywhere.ClientImpl
{
    /**
     * Receives the sections and key/value pairs read from an INI file.
     */
    interface INIScannerListener
    {
        void NewSection(string sectionName);
        void KeyValue(string key, string val);
    }
}
