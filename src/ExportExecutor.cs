/*
 * Runs each exporter in turn on the calling thread. For each one it calls StartExport, calls
 * StepExport for as long as Result stays Exporting, then calls EndExport, logging every output
 * line with the exporter's progress and status. If an exporter throws, it is still ended, and the
 * exception then propagates and skips the rest.
 */
using System;
using System.Collections.Generic;

namespace ToolFramework
{
	public class ExportExecutor
	{
		private IEnumerable<IExporter>	m_exporters;

		public ExportExecutor( IEnumerable<IExporter> exporters )
		{
			m_exporters = exporters;
		}

		public void ExecuteExports()
		{
			foreach ( IExporter exporter in m_exporters )
			{
				try
				{
					exporter.StartExport();

					while ( exporter.Result == IExporter.eResult.Exporting )
					{
						List<IExporter.ExportOutput> output = exporter.StepExport();
						if ( output != null )
						{
							foreach ( IExporter.ExportOutput line in output )
							{
								LogFile.Print(String.Format("{0} : {1} - {2}", exporter.Progress, exporter.Status, line.line));
							}
						}
					}

					exporter.EndExport();
				}
				catch( Exception ex )
				{
					exporter.EndExport();
					throw ex;
				}
			}
		}
	};
}
