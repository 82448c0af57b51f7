using Calculus;
using DBModelManager;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Drawing.Charts;
using DocumentFormat.OpenXml.Wordprocessing;
using EventLoggerAndDebug;
using FormatXmlDoc;
using Frame;
using LanguageManager;
using Microsoft.Win32;
using ModelLibrary;
using ModelLibrary.Wizard;
using ModelLibrary.Wizard.Bridge;
using Objects;
using Objects.Analyses;
using Objects.Combination;
using Objects.DBProperties;
using Objects.Geometry;
using Objects.Geometry.Key_Provider;
using Objects.LocalAxes;
using Objects.Loads;
using Objects.Material;
using Objects.Section;
using Objects.SeismicVulnerabilityAssessment;
using Objects.Spring;
using Objects.Template;
using Objects.Template.Design;
using Objects.Transversal_Constraint;
using Objects.Util.GraphicData2D;
using ReportBase;
using ReportHiStrA3.My;
using ReportHiStrA3.My.Resources;
using Section;
using SiriaDalc.SQLDataRetriveLibrary;
using SiriaPublicAttribute.PublicEnum;
using System.Windows;
using UtilityLibrary;
using UtilityLibrary.Graphic;
using UtilityLibrary.Tipi;
using UtilityLibrary.Units;
using AL = UtilityLibrary.Tipi.AnalysisSelectionEnum;
using ArchModelLibrary;
using IDEcontrols.ToolBarControl;
using ReportLibrary2;
using ReportHiStrA3;
using TabellaAcciaio;
using static ReportLibrary2.ReportManager;
using XNALibrary.Control;
using Iterador.ProposalResult;
using Objects.Transversal_Constraint.Keys;
using Objects.FloorProperties;

namespace ReportLibrary2
{
	internal partial class ReportHiStrA : ReportBase.ReportBase
	{
	}
}
