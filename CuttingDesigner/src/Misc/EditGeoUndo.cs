/*
 * Keeps a short, per-layer history of on-disk copies of shapefile layers so that edits can be
 * undone. EditGeoUndo finds or creates one UndoItem per layer path. Each BackUpFile call copies
 * the layer's .shp, .dbf and .shx, and optionally one companion file, under a numbered name into a
 * .backup folder beside the source, and records the edit description. UndoFile takes the layer off
 * the map, copies the newest snapshot back over the layer files, re-adds the layer at its former
 * index and then discards that snapshot. DeleteBackUp deletes the snapshot files each item still
 * tracks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalvaVo.TML;
using TalvaVo.TML.MapLegendProvider;


namespace CuttingDesigner.Misc
{
    /// <summary>
    /// Represents a undo item descriptor.
    /// </summary>
    class UndoItem
    {
        /// <summary>
        /// Upper bound on queued snapshots per layer; once this many are queued, BackUpFile evicts
        /// the oldest before adding a new one.
        /// </summary>
        private const int MAX_QUEUE_NUMBER = 5;

        /// <summary>
        /// Number of layer files saved.
        /// </summary>
        private LinkedList<int> listFile;
        /// <summary>
        /// Snapshot numbers of the companion file; only the two-path BackUpFile adds to it, always
        /// with the same number it gives listFile.
        /// </summary>
        private LinkedList<int> listFile2;
        /// <summary>
        /// Path to layer for undo/redo files.
        /// </summary>
        private string layerPath;
        /// <summary>
        /// Companion file path fixed at construction; the single-path constructor leaves it empty,
        /// which makes DeleteFile2 and the companion restore in EditGeoUndo.UndoFile skip it.
        /// </summary>
        private string layerPath2;
        /// <summary>
        /// List with edit descriptions.
        /// </summary>
        private LinkedList<string> editDesc;
        /// <summary>
        /// Name of backup sub catalog.
        /// </summary>
        private string BACKUP_DIR = ".backup";

        /// <summary>
        /// Undo item constructor.
        /// </summary>
        /// <param name="layerPath">Path to layer.</param>
        public UndoItem(string layerPath)
        {
            this.layerPath = layerPath;
            layerPath2 = "";
            listFile = new LinkedList<int>();
            listFile2 = new LinkedList<int>();
            editDesc = new LinkedList<string>();
        }
        
        /// <summary>
        /// Used when a layer has a companion file; both paths are fixed here and the properties
        /// below only read them.
        /// </summary>
        public UndoItem(string layerPath, string layerPath2)
        {
            this.layerPath = layerPath;
            this.layerPath2 = layerPath2;
            listFile = new LinkedList<int>();
            listFile2 = new LinkedList<int>();
            editDesc = new LinkedList<string>();
        }

        /// <summary>
        /// Path to the layer.
        /// </summary>
        public string LayerPath
        {
            get
            {
                return this.layerPath;
            }
        }

        public string LayerPath2
        {
            get
            {
                return this.layerPath2;
            }
        }


        /// <summary>
        /// Get path to the recent undo file.
        /// </summary>
        /// <returns>Path to the file.</returns>
        public string GetUndoFile()
        {
            // Returns an empty string when nothing is queued; EditGeoUndo.UndoFile then finds no
            // such file and returns false.
            if (listFile.Count == 0)
            {                
                return "";
            }

            string extension = Path.GetExtension(layerPath);
            string fileName = Path.GetFileNameWithoutExtension(layerPath);
            string dir = Path.GetDirectoryName(layerPath);
            string backupDir = Path.Combine(dir, BACKUP_DIR);
            // The snapshot name is the trimmed layer name plus the newest number, e.g. roads.shp
            // with snapshots 2..4 queued gives .backup\roads4.shp. Only the .shp path is returned;
            // callers derive the .dbf and .shx names from it.
            string filePath = Path.Combine(backupDir, fileName.Trim() + listFile.Last.Value.ToString().Trim() + ".shp");
            return (filePath);            
        }

        /// <summary>
        /// Like GetUndoFile but for the companion; the result always ends in .shp, so UndoFile
        /// keeps only its directory and base name and appends the companion's real extension.
        /// </summary>
        public string GetUndoFile2()
        {
            if (listFile2.Count == 0)
            {
                return "";
            }
            

            string extension = Path.GetExtension(layerPath2);
            string fileName = Path.GetFileNameWithoutExtension(layerPath2);
            string dir = Path.GetDirectoryName(layerPath2);
            string backupDir = Path.Combine(dir, BACKUP_DIR);
            string filePath = Path.Combine(backupDir, fileName.Trim() +  listFile2.Last.Value.ToString().Trim() + ".shp");
            return (filePath);
        }

        /// <summary>
        /// Get the undo file description.
        /// </summary>
        /// <returns>Undo file teks description.</returns>
        public string GetUndoDesc()
        {
            // Emptiness is judged by listFile; BackUpFile and RemoveUndoFile add and remove
            // entries of listFile and editDesc together, so the newest description belongs to the
            // newest snapshot.
            if (listFile.Count == 0)
            {                
                return "";
            }

            return editDesc.Last.Value.Trim();
        }

        /// <summary>
        /// Delete all backup files.
        /// </summary>
        public void DeleteAllFiles()
        {
            // Does nothing unless at least one layer snapshot is queued; snapshots are deleted
            // newest first while the lists are emptied.
            if (listFile.Count > 0)
            {
                while (listFile.Count > 0)
                {
                    DeleteFile(layerPath, listFile.Last.Value);
                    listFile.RemoveLast();
                }

                // Companion snapshots are deleted from the companion's own backup folder;
                // DeleteFile2 skips them when layerPath2 is empty.
                while (listFile2.Count > 0)
                {
                    DeleteFile2(layerPath2, listFile2.Last.Value);
                    listFile2.RemoveLast();
                }

                if (layerPath.Length > 0)
                {
                    string dir = Path.GetDirectoryName(layerPath);
                    string backupDir = Path.Combine(dir, BACKUP_DIR);

                    // Only the layer's backup folder is considered, and only when it holds no
                    // files; the non-recursive delete fails on a non-empty folder and any
                    // exception is swallowed.
                    if (Directory.GetFiles(backupDir).Length == 0)
                    {
                        try
                        {
                            Directory.Delete(backupDir, false);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remove the newest backup file.
        /// </summary>
        public void RemoveUndoFile()
        {
            // Pops the newest layer snapshot, its description and the newest companion snapshot,
            // deleting their files; each list is checked on its own, so an empty one is skipped.
            if (listFile.Count != 0)
            {
                DeleteFile(layerPath, listFile.Last.Value);
                listFile.RemoveLast();
            }

            if (editDesc.Count != 0)
            {
                editDesc.RemoveLast();
            }

            if (listFile2.Count != 0)
            {
                DeleteFile2(layerPath2, listFile2.Last.Value);
                listFile2.RemoveLast();
            }
        }

        /// <summary>
        /// Physically delete the file.
        /// </summary>
        /// <param name="path">Path to file.</param>
        /// <param name="number">Undo number.</param>
        private void DeleteFile(string path, int number)
        {
            // Rebuilds the three snapshot names from the layer path and number, e.g. roads.shp and
            // 3 give roads3.shp, roads3.dbf and roads3.shx inside .backup.
            string extension = Path.GetExtension(path);
            string fileName = Path.GetFileNameWithoutExtension(path);
            string dir = Path.GetDirectoryName(path);
            string backupDir = Path.Combine(dir, BACKUP_DIR);

            string filePath1 = Path.Combine(backupDir, fileName.Trim() + number.ToString().Trim() + ".shp");
            string filePath2 = Path.Combine(backupDir, fileName.Trim() + number.ToString().Trim() + ".dbf");
            string filePath3 = Path.Combine(backupDir, fileName.Trim() + number.ToString().Trim() + ".shx");

            // File.Delete does not throw when the file itself is absent, so one missing part does
            // not stop the others from being deleted.
            File.Delete(filePath1);
            File.Delete(filePath2);
            File.Delete(filePath3);
        }

        /// <summary>
        /// Deletes one companion snapshot, which keeps the companion's own extension, e.g.
        /// strips.txt and 3 give strips3.txt; does nothing for an empty path.
        /// </summary>
        private void DeleteFile2(string path2, int number)
        {
            if (path2.Length > 0)
            {
                string extension = Path.GetExtension(path2);
                string fileName = Path.GetFileNameWithoutExtension(path2);
                string dir = Path.GetDirectoryName(path2);
                string backupDir = Path.Combine(dir, BACKUP_DIR);
                string filePath = Path.Combine(backupDir, fileName.Trim() + number.ToString().Trim() + extension);
                File.Delete(filePath);
            }
        }

        
        /// <summary>
        /// Backup the shape file.
        /// </summary>
        /// <param name="path">Path to shape file.</param>
        /// <param name="desc">Backup file description.</param>
        /// <returns>True - file backuped.</returns>
        public bool BackUpFile(string path, string desc)
        {
            int nextNumber;

            // Numbers start at 1 and continue from the newest, so they keep rising after
            // evictions: with 1..5 queued the next is 6, snapshot 1 is deleted and 2..6 remain.
            // Once every snapshot has been undone, numbering restarts at 1.
            if (listFile.Count == 0)
            {                
                nextNumber = 1;
            }
            else
            {
                nextNumber = listFile.Last.Value + 1;

                // The oldest snapshot's files and its description are dropped together so that
                // listFile and editDesc stay aligned.
                if (listFile.Count == MAX_QUEUE_NUMBER)
                {
                    DeleteFile(path, listFile.First.Value);
                    listFile.RemoveFirst();
                    editDesc.RemoveFirst();
                }
            }

            // Dodanie do listy                
            listFile.AddLast(nextNumber);
            editDesc.AddLast(desc);

            // Backup plikow .shp, .dbf, .shx
            string extension = Path.GetExtension(path);
            string fileName = Path.GetFileNameWithoutExtension(path);
            string dir = Path.GetDirectoryName(path);
            string backupDir = Path.Combine(dir, BACKUP_DIR);

            // The .backup folder is created beside the layer on first use.
            if (!Directory.Exists(backupDir))
            {
                Directory.CreateDirectory(backupDir);
            }

            string saveFile1 = Path.Combine(backupDir, fileName.Trim() + nextNumber.ToString().Trim() + ".shp");
            string saveFile2 = Path.Combine(backupDir, fileName.Trim() + nextNumber.ToString().Trim() + ".dbf");
            string saveFile3 = Path.Combine(backupDir, fileName.Trim() + nextNumber.ToString().Trim() + ".shx");

            // Sources are rebuilt from the directory and bare name, so the extension in path is
            // ignored; an existing snapshot with the same number is overwritten.
            File.Copy(Path.Combine(dir, fileName + ".shp"), saveFile1, true);
            File.Copy(Path.Combine(dir, fileName + ".dbf"), saveFile2, true);
            File.Copy(Path.Combine(dir, fileName + ".shx"), saveFile3, true);

            return (true);
        }

        /// <summary>
        /// Same as the single-path version, but the same number is also used for a companion file,
        /// which is copied into the .backup folder beside it and keeps its own extension.
        /// </summary>
        public bool BackUpFile(string path, string path2, string desc)
        {
            int nextNumber;

            if (listFile.Count == 0)
            {
                nextNumber = 1;
            }
            else
            {
                nextNumber = listFile.Last.Value + 1;

                if (listFile.Count == MAX_QUEUE_NUMBER)
                {
                    DeleteFile(path, listFile.First.Value);                    
                    // The oldest companion snapshot is dropped only if one is queued; single-path
                    // backups add none.
                    if (listFile2.Count > 0)
                    {
                        DeleteFile2(path2, listFile2.First.Value);
                        listFile2.RemoveFirst();
                    }

                    listFile.RemoveFirst();
                    editDesc.RemoveFirst();
                }
            }

            // Dodanie do listy                
            listFile2.AddLast(nextNumber);
            // Both lists receive the same number, so layer and companion snapshots pair up by
            // name.
            listFile.AddLast(nextNumber);
            editDesc.AddLast(desc);

            string fileName = Path.GetFileNameWithoutExtension(path);            
            string dir = Path.GetDirectoryName(path);
            string backupDir = Path.Combine(dir, BACKUP_DIR);

            if (!Directory.Exists(backupDir))
            {
                Directory.CreateDirectory(backupDir);
            }

            string saveFile1 = Path.Combine(backupDir, fileName.Trim() + nextNumber.ToString().Trim() + ".shp");
            string saveFile2 = Path.Combine(backupDir, fileName.Trim() + nextNumber.ToString().Trim() + ".dbf");
            string saveFile3 = Path.Combine(backupDir, fileName.Trim() + nextNumber.ToString().Trim() + ".shx");

            File.Copy(Path.Combine(dir, fileName + ".shp"), saveFile1, true);
            File.Copy(Path.Combine(dir, fileName + ".dbf"), saveFile2, true);
            File.Copy(Path.Combine(dir, fileName + ".shx"), saveFile3, true);            
            
            string fileName2 = Path.GetFileNameWithoutExtension(path2);
            string ext = Path.GetExtension(path2);
            string dir2 = Path.GetDirectoryName(path2);
            string backupDir2 = Path.Combine(dir2, BACKUP_DIR);

            // The companion may be in another directory, so its backup folder is checked and
            // created separately.
            if (!Directory.Exists(backupDir2))
            {
                Directory.CreateDirectory(backupDir2);
            }

            string saveFile4 = Path.Combine(backupDir2, fileName2.Trim() + nextNumber.ToString().Trim() + ext);
                        
            // The companion is read from path2's directory. Its backup goes into the backup
            // folder beside the companion.
            File.Copy(Path.Combine(dir2, fileName2 + ext), saveFile4, true);

            return (true);
        }        

    }

    /// <summary>
    /// Holds one UndoItem per layer path and routes backup, undo text and undo requests to it,
    /// matching paths by exact string comparison.
    /// </summary>
    public class EditGeoUndo
    {        
        /// <summary>
        /// List with backup items.
        /// </summary>
        List<UndoItem> layerList = new List<UndoItem>();

        public EditGeoUndo()
        {
            layerList = new List<UndoItem>();
        }

        /// <summary>
        /// Make undo file backup.
        /// </summary>
        /// <param name="layer">Layer name.</param>
        /// <param name="editDesc">Edit description.</param>
        /// <returns>True - file backuped.</returns>
        public bool BackUpFile(TMLVectorLayerShapefile layer, string editDesc)
        {            
            // The key is the layer's source directory combined with its name; UndoFile and
            // GetUndoText must be given this same string to find the item, since paths are
            // compared with ==.
            string layerShapeFilePath = Path.Combine(layer.GetSource(), layer.GetName());            
            UndoItem item = null;
                        
            for (int i = 0; i < layerList.Count; i++)
            {
                if (layerList[i].LayerPath == layerShapeFilePath)
                {
                    item = layerList[i];
                    break;
                }
            }

            // The first backup of a layer creates its UndoItem; later backups reuse it.
            if (item == null)
            {
                item = new UndoItem(layerShapeFilePath);
                layerList.Add(item);
            }

            item.BackUpFile(layerShapeFilePath, editDesc);

            return (true);
        }

        /// <summary>
        /// path2 is stored only when the item is created; for an existing item it is just copied by
        /// UndoItem.BackUpFile, while undo and cleanup go by the LayerPath2 set at creation.
        /// </summary>
        public bool BackUpFile(TMLVectorLayerShapefile layer, string path2, string editDesc)
        {            
            string layerShapeFilePath = Path.Combine(layer.GetSource(), layer.GetName());
            UndoItem item = null;

            for (int i = 0; i < layerList.Count; i++)
            {
                if (layerList[i].LayerPath == layerShapeFilePath)
                {
                    item = layerList[i];
                    break;
                }
            }

            if (item == null)
            {
                item = new UndoItem(layerShapeFilePath, path2);
                layerList.Add(item);
            }

            item.BackUpFile(layerShapeFilePath, path2, editDesc);

            return (true);
        }        

        /// <summary>
        /// Get last undo file action text.
        /// </summary>
        /// <param name="layerPath">Path to layer shape file.</param>
        /// <returns>String with undo operation text desc.</returns>
        public String GetUndoText(string layerPath)
        {
            // Returns an empty string when the layer has no item or the item has no queued
            // snapshot.
            UndoItem item = null;
            
            for (int i = 0; i < layerList.Count; i++)
            {
                if (layerList[i].LayerPath == layerPath)
                {
                    item = layerList[i];
                    break;
                }
            }

            if (item != null)
            {
                return (item.GetUndoDesc());
            }

            return ("");
        }

        /// <summary>
        /// Delete back up files.
        /// </summary>
        public void DeleteBackUp()
        {
            // Each item's snapshot files are deleted, but the items stay in layerList.
            for (int i = 0; i < layerList.Count; i++)
            {
                layerList[i].DeleteAllFiles();
            }
        }

        /// <summary>
        /// Undo file.
        /// </summary>
        /// <param name="layerPath">Path to shape file.</param>
        /// <param name="mapLegendService">Reference to map service.</param>
        /// <param name="layerIndex">Layer index.</param>
        /// <returns>Function returns true if file was undoed.</returns>
        public bool UndoFile(string layerPath, TMLMapLegendService mapLegendService, int layerIndex)
        {
            // Returns false when the layer has no item or its newest snapshot file is missing;
            // otherwise it restores and consumes that snapshot, so repeated calls step back
            // through at most five earlier states.
            UndoItem item = null;
            
            for (int i = 0; i < layerList.Count; i++)
            {
                if (layerList[i].LayerPath == layerPath)
                {
                    item = layerList[i];
                    break;
                }
            }

            if (item != null)
            {
                string path = item.GetUndoFile();

                // File.Exists returns false for the empty string GetUndoFile gives when nothing is
                // queued.
                if (File.Exists(path))
                {                        
                    // The layer leaves the map before its files are overwritten and is added back
                    // afterwards from the restored .shp.
                    mapLegendService.RemoveLayer(layerIndex);

                    string dir = Path.GetDirectoryName(layerPath);
                    string fileName = Path.GetFileNameWithoutExtension(layerPath);
                    string path1 = Path.Combine(dir, fileName.Trim() + ".shp");
                    string path2 = Path.Combine(dir, fileName.Trim() + ".dbf");
                    string path3 = Path.Combine(dir, fileName.Trim() + ".shx");

                    string undoDir = Path.GetDirectoryName(path);
                    string undoFileName = Path.GetFileNameWithoutExtension(path);

                    // The .dbf and .shx sources come from the .shp snapshot's name, so all three
                    // restored parts share one snapshot number.
                    File.Copy(Path.Combine(undoDir, undoFileName + ".shp"), path1, true);
                    File.Copy(Path.Combine(undoDir, undoFileName + ".dbf"), path2, true);
                    File.Copy(Path.Combine(undoDir, undoFileName + ".shx"), path3, true);

                    // Odtworz warstwe do mapy

                    mapLegendService.AddVectorLayer(path1);
                    // The code treats the re-added layer as the last one and moves it back, e.g.
                    // with 7 layers and layerIndex 2 it moves from index 6 to 2.
                    mapLegendService.MoveLayer(mapLegendService.GetLayersCount() - 1, layerIndex);
                }
                else
                {
                    return (false);
                }

                // ------------------------- Plik pasow wyrebu ----------------------------------

                string layerPath2 = item.LayerPath2;

                // The companion is restored only for items created with a companion path, after
                // the layer files have been restored.
                if (layerPath2.Length > 0)
                {                    
                    // Only the directory and base name of this .shp-ending path are used; the
                    // companion's own extension is appended.
                    string undoPath2 = item.GetUndoFile2();

                    string ext = Path.GetExtension(layerPath2);
                    string dir = Path.GetDirectoryName(layerPath2);
                    string fileName = Path.GetFileNameWithoutExtension(layerPath2);
                    string path1 = Path.Combine(dir, fileName.Trim() + ext);

                    string undoDir = Path.GetDirectoryName(undoPath2);
                    string undoFileName = Path.GetFileNameWithoutExtension(undoPath2);

                    File.Copy(Path.Combine(undoDir, undoFileName + ext), path1, true);
                }

                // ------------------------------------------------------------------------------

                item.RemoveUndoFile();
                                
                // The newest snapshot was popped and its files deleted just above, so the next
                // undo uses the one before it.
                return (true);
            }

            return (false);
        }
    }
}
