/*
 * Holds one found device's id, address and model; ToString shows the model.
 */
namespace DG {
    public class ePrint {
        public int id;
        public string model;
        public string ip;
        public ePrint() {
        }

        public override string ToString() {
            return model ;
        }
    }
}
