using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DataShortcuts;
using Autodesk.Civil.DatabaseServices.Styles;

namespace CivilTools
{
	class Surface
	{		
		/// <summary>
		/// Returns one Details per TIN surface in the active drawing, ordered by name; other kinds
		/// of surface are skipped. A drawing with no surfaces gives an empty list after a message.
		/// An exception is reported, and whatever was collected before it is still sorted and
		/// returned.
		/// </summary>
		public static List<Details> ReadTinSurface()
		{
			#region Drawing Context
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
			CivilDocument cdoc = CivilApplication.ActiveDocument;
			Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
			#endregion
			
			List<Details> names = new List<Details>();
			
			ObjectIdCollection surfaces = cdoc.GetSurfaceIds();
			
			try
			{		
				if(surfaces.Count == 0)
				{
					ed.WriteMessage("No surfaces found in Drawing!");
					return names;
				}
					
				using (Transaction tr = doc.TransactionManager.StartTransaction())
				{
					names = new List<Details>();

					foreach(ObjectId surfId in surfaces)
					{
						TinSurface tinSurface = surfId.GetObject(OpenMode.ForRead) as TinSurface;
						if (tinSurface == null) continue;
						
						// Object keeps the opened surface after the transaction has ended.
						names.Add(new Details
										   {
								           Name = tinSurface.Name,
								           Style = tinSurface.StyleName,
								           Object = tinSurface
										   });			
					}
	
					tr.Commit();
				}
			}
			catch ( System.Exception ex)
			{ ed.WriteMessage("\n" + ex.Message); }

			// I Order to display Civil 3D surfaces by name
	        var TinQ =
				from f in names
		        orderby f.Name
		        select f;		
			
			 // Orders with the default string comparison, so callers list the surfaces in this
			 // order.
			 names = TinQ.ToList();			 
			 
			 return names;
		}
		
		/// <summary>
		/// Applies the style "Visa inte - yta" to every surface whose name equals TinSurfName
		/// exactly, so several surfaces with the same name all change. If that style is missing,
		/// the style "example style" is used instead, added first if the drawing lacks it.
		/// </summary>
		public static void SetSurfaceStyleFreeze( string TinSurfName )
		{
			#region Drawing Context
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
			CivilDocument cdoc = CivilApplication.ActiveDocument;
			Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
			#endregion
			
			ObjectIdCollection surfaces = cdoc.GetSurfaceIds();
			
			try
			{		
			ObjectId styleId;
			
			
				// The style is resolved before the empty-drawing check, so the fallback style can
				// be added even when the drawing has no surfaces.
				if(cdoc.Styles.SurfaceStyles.Contains("Visa inte - yta")) 
					styleId = cdoc.Styles.SurfaceStyles["Visa inte - yta"];
					else if(cdoc.Styles.SurfaceStyles.Contains("example style"))
					styleId = cdoc.Styles.SurfaceStyles["example style"];
					else
					styleId = cdoc.Styles.SurfaceStyles.Add("example style");
								
				if(surfaces.Count == 0)
				{
					ed.WriteMessage("No surfaces found in Drawing!");
					return;
				}
					
				using (Transaction tr = doc.TransactionManager.StartTransaction())
				{
					foreach(ObjectId surfId in surfaces)
					{
						// Every surface is opened for write, but only TIN surfaces with a matching
						// name are changed.
						TinSurface tinSurface = surfId.GetObject(OpenMode.ForWrite) as TinSurface;
						
						if (tinSurface != null && tinSurface.Name ==  TinSurfName )
						{
							SurfaceStyle s = styleId.GetObject(OpenMode.ForWrite) as SurfaceStyle;
							tinSurface.StyleId = styleId;
						}
					}
	
					// Without this commit, disposing the transaction discards the style change. An
					// exception inside the block also ends the transaction uncommitted, and the
					// catch below reports it.
					tr.Commit();
				}
			}
			catch ( System.Exception ex)
			{ ed.WriteMessage("\n" + ex.Message); }
		}
		
		/// <summary>
		/// Same steps as SetSurfaceStyleFreeze, but applies the style "Trianglar Punkter och
		/// gräns", with the same "example style" fallback.
		/// </summary>
		public static void SetSurfaceStyleThaw( string TinSurfName )
		{
			#region Drawing Context
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
			CivilDocument cdoc = CivilApplication.ActiveDocument;
			Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
			#endregion
			
			ObjectIdCollection surfaces = cdoc.GetSurfaceIds();
			
			try
			{		
			ObjectId styleId;
			
			
				if(cdoc.Styles.SurfaceStyles.Contains("Trianglar Punkter och gräns")) 
					styleId = cdoc.Styles.SurfaceStyles["Trianglar Punkter och gräns"];
					else if(cdoc.Styles.SurfaceStyles.Contains("example style"))
					styleId = cdoc.Styles.SurfaceStyles["example style"];
					else
					styleId = cdoc.Styles.SurfaceStyles.Add("example style");
								
				if(surfaces.Count == 0)
				{
					ed.WriteMessage("No surfaces found in Drawing!");
					return;
				}
					
				using (Transaction tr = doc.TransactionManager.StartTransaction())
				{
					foreach(ObjectId surfId in surfaces)
					{
						TinSurface tinSurface = surfId.GetObject(OpenMode.ForWrite) as TinSurface;
						
						if (tinSurface != null && tinSurface.Name ==  TinSurfName )
						{
							SurfaceStyle s = styleId.GetObject(OpenMode.ForWrite) as SurfaceStyle;
							tinSurface.StyleId = styleId;
						}
					}
	
					tr.Commit();
				}
			}
			catch ( System.Exception ex)
			{ ed.WriteMessage("\n" + ex.Message); }
		}
	} //Surface
	
	
	//	Detail class store names and setting from form1 surface tab
	public class Details
	{
		/// <summary>
		/// ReadTinSurface sorts by this value.
		/// </summary>
		public string Name{get; set;}
		public string Style {get; set;}
		public object Object{get; set;}
	}
	
} //namespace
