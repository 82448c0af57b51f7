using DBModelManager;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Drawing.Charts;
using DocumentFormat.OpenXml.Wordprocessing;
using EventLoggerAndDebug;
using LanguageManager;
using Microsoft.Win32;
using ModelLibrary;
using ModelLibrary.Wizard;
using ModelLibrary.Wizard.Bridge;
using Objects;
using Objects.Analyses;
using Objects.Loads;
using Objects.Material;
using Objects.Section;
using Objects.SeismicVulnerabilityAssessment;
using Objects.Template;
using ReportBase;
using System.Windows;
using UtilityLibrary;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using IDEcontrols.ToolBarControl;
using ReportLibrary2;
using static ReportLibrary2.ReportManager;

namespace ReportLibrary2
{
	internal partial class ReportHiStrA : ReportBase.ReportBase
	{
	}
}
