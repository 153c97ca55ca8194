/*
 * Checks each texture's image file in list order and gives it the file's absolute URI, stopping
 * with an error message at the first missing file; textures before that one keep the URIs already
 * set.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Quadri_Grasshopper_Connector
{
    public class QuadriTextureTask
    {
        public List<QuadriTexture> QuadriTextures { get; private set; }

        public QuadriTextureTask(QuadriDesignTask inputTask, List<QuadriTexture> inputTextures)
        {
            QuadriTextures = inputTextures;
        }

        /// <summary>
        /// Makes each texture's image known to Quadri by its absolute file URI.
        /// </summary>
        public bool InstantiateTextureTask(out string error)
        {
            error = "";
            foreach (var texture in QuadriTextures)
            {
                if (!File.Exists(texture.ImagePath))
                {
                    error = "Image file does not exist: " + texture.ImagePath;
                    return false;
                }
                texture.SetTextureUri(new Uri(Path.GetFullPath(texture.ImagePath)).AbsoluteUri);
            }
            return true;
        }
    }
}
