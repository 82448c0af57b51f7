/*
 * Plain data holder pairing a record id with a section name and an image file name. It has no
 * validation, and a new instance has id 0 and null strings.
 */
using System;

namespace IDEcontrolsLibrary.ClassForControls
{
    public class SectionDBHelper
    {
        private int _idrecord;
        private String _sectionName;
        private String _imagefile;

        public String Imagefile
        {
            get { return _imagefile; }
            set { _imagefile = value; }
        }

        public int Idrecord
        {
            get { return _idrecord; }
            set { _idrecord = value; }
        }
        public String SectionName
        {
            get { return _sectionName; }
            set { _sectionName = value; }
        }

        public SectionDBHelper()
        {

        }

    }
}
