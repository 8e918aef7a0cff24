using OpenNETCF.WindowsCE;

namespace com.bratanix {
    /// <summary>
    /// A class used for debugging purposes to keep track of the memory consumption
    /// </summary>
	public class cMemory {
        private double phys;
        private double virt;


        private void Reset() {
            // Dividing by 1e6 gives decimal megabytes, not 1,048,576-byte units.
            phys = MemoryManagement.AvailablePhysicalMemory / 1e6;
            virt = MemoryManagement.AvailableVirtualMemory / 1e6;
        }


        public cMemory() {
            Reset();
        }


        /// <summary>
        /// Returns [physical, virtual] change; positive means more memory is available than at the
        /// baseline.
        /// </summary>
        public double[] Delta(bool reset) {
            double[] d = new double[2];
            d[0] = MemoryManagement.AvailablePhysicalMemory / 1e6 - phys;
            d[1] = MemoryManagement.AvailableVirtualMemory / 1e6 - virt;
            if (reset) {
                Reset();
            }

            return d;
        }

    }
}
