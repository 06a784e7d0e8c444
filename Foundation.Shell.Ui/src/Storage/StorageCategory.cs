/*
 * Eight file-type categories, from Documents through to Other, for stored items.
 */
namespace Foundation.Shell.Ui.Storage;

public enum StorageCategory { Documents, Images, Video, Audio, Archives, Code, Apps, Other }
